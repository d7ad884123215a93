/*
 * Lets a class name the EventHandlerBase subclass that handles its events, and builds that handler
 * by reflection, returning null when the attribute is missing or its type does not derive from
 * EventHandlerBase.
 */
using System;
using System.Reflection;

namespace EasyLicense
{
    /// <summary>
    /// Summary description for EventHandlerAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false,
        Inherited = true)]
    public class EventHandlerAttribute: Attribute 
    {
        private Type _handlerType;

        public EventHandlerAttribute(Type handlerType)
        {
            _handlerType = handlerType;
        }

        static public EventHandlerBase GetHandlerInstance(Type t)
        {
            object attrobj = Attribute.GetCustomAttribute(
                t, typeof(EventHandlerAttribute));
            if (attrobj != null &&
                attrobj is EventHandlerAttribute)
                {
                EventHandlerAttribute attr = (EventHandlerAttribute)attrobj;

                if (attr._handlerType.IsSubclassOf(typeof(EventHandlerBase)))
                {
                    ConstructorInfo[] cinfos = attr._handlerType.GetConstructors();
                    if (cinfos != null)
                    {
                        // Calls the first public constructor with no arguments, so the handler
                        // type needs a parameterless public constructor in that slot; one taking
                        // parameters makes Invoke throw.
                        EventHandlerBase ehb =
                            (EventHandlerBase)cinfos[0].Invoke(null);

                        return ehb;
                    }
                }
            }
            return null;
        }
    }
}
