/*
 * Event hooks, plus serial, assembly and custom-event restrictions. EventHandlerBase supplies the
 * default response of each hook. The restrictions get a handler for the licensed type through
 * EventHandlerAttribute and call it only when one is found. The serial restrictions check the
 * license's serial number with the key provider named by its CryptoID. The assembly restriction
 * compares full assembly names, and the custom-event restriction keeps a persisted enabled flag
 * for each event ID.
 */
using System;
using System.Management;
using System.ComponentModel;
using Microsoft.Win32;
using EasyLicense;

namespace EasyLicense
{
    public class EventHandlerBase
    {
        /// <summary>
        /// Choices returned by the registration and activation hooks; the defaults return Postpone.
        /// </summary>
        public enum RegistrationResult { Register, DoNotRegister, Postpone };
        public enum ActivationResult { Activate, Postpone };

        /// <summary>
        /// By default this returns false, whatever trial state is passed in.
        /// </summary>
        public virtual bool TrialLicenseEvent(Type type, object instance, LicenseData curLic, ILicenseRestriction curRestriction, bool bTrialValid, TimeSpan TrialLeft)
        {
            return false;
        }

        public virtual void ValidSerialFound(Type type, object instance, LicenseData curLic, ILicenseRestriction curRestriction)
        {
        }

        /// <summary>
        /// The default returns an empty string. The weak serial restriction uses the returned
        /// string as the new serial to test.
        /// </summary>
        public virtual string ValidSerialNotFound(Type type, object instance, LicenseData curLic, ILicenseRestriction curRestriction)
        {
            return String.Empty;
        }

        /// <summary>
        /// The default returns false and leaves the event enabled, so without an override the event
        /// restriction fails every check while staying enabled.
        /// </summary>
        public virtual bool CustomEvent(Type type, object instance, LicenseData curLic, ILicenseRestriction curRestriction, String EventID, out bool bEnabled)
        {
            bEnabled = true;
            return false;
        }
        public virtual RegistrationResult RegistrationEvent(Type type, object instance, LicenseData curLic, ILicenseRestriction curRestriction, string curSerial, ProcessRegistrationDelegate processMethod)
        {
            return RegistrationResult.Postpone;
        }
        /// <summary>
        /// The default postpones, which leaves activation pending while the grace period runs.
        /// </summary>
        public virtual ActivationResult ActivationEvent(Type type, object instance, LicenseData curLic, ILicenseRestriction curRestriction, TimeSpan graceLeft, ProcessActivationDelegate processMethod)
        {
            return ActivationResult.Postpone;
        }
    }

    /// <summary>
    /// Validate Weak Serial number
    /// </summary>
    [Serializable]
    public class LicenseRestrictionWeakSerial : ILicenseRestriction
    {
        private int _seedMin = 1;
        private int _seedMax = 1;

        /// <summary>
        /// Always use if using RIV
        /// </summary>
        public int SeedMin
        {
            get { return _seedMin; }
            set { _seedMin = value; }
        }

        /// <summary>
        /// Always use if using RIV
        /// </summary>
        public int SeedMax
        {
            get { return _seedMax; }
            set { _seedMax = value; }
        }

        /// <summary>
        /// The check is done by the key provider registered under the license's CryptoID, against
        /// the license's AppID.
        /// </summary>
        public bool ValidateSerial(String serial, LicenseData curLic)
        {
            return EasyLicenseProvider.GetKeyProvider(curLic.CryptoID).ValidateWeakSerial(curLic.AppID, new Guid(), serial);
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            Boolean _validSerial = ValidateSerial(curLic.SerialNumber, curLic);

            EventHandlerBase eventHandle = EventHandlerAttribute.GetHandlerInstance(type);
            if (eventHandle != null)
            {
                if (_validSerial)
                {
                    eventHandle.ValidSerialFound(type, instance, curLic, this);
                }
                else
                {
                    // A failed serial gets one retry: the string the handler returns replaces the
                    // license's serial number and is checked again. With the default handler the
                    // serial becomes an empty string.
                    string newSerial = eventHandle.ValidSerialNotFound(type, instance, curLic, this);
                    curLic.SerialNumber = newSerial;
                    _validSerial = ValidateSerial(curLic.SerialNumber, curLic);
                    if (_validSerial)
                    {
                        eventHandle.ValidSerialFound(type, instance, curLic, this);
                    }
                }
            }

            // Without a handler, the first check alone decides the result.
            return _validSerial;
        }

        #endregion
    }

    /// <summary>
    /// Validate RIV Serial number
    /// </summary>
    [Serializable]
    public class LicenseRestrictionSerial : ILicenseRestriction
    {
        private int _seedMin = 1;
        private int _seedMax = 1;

        /// <summary>
        /// Always use if using RIV
        /// </summary>
        public int SeedMin
        {
            get { return _seedMin; }
            set { _seedMin = value; }
        }

        /// <summary>
        /// Always use if using RIV
        /// </summary>
        public int SeedMax
        {
            get { return _seedMax; }
            set { _seedMax = value; }
        }

        public bool ValidateSerial(String serial, LicenseData curLic)
        {
            return EasyLicenseProvider.GetKeyProvider(curLic.CryptoID).ValidateSerial(curLic.AppID,new Guid(),serial);
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            // Unlike the weak variant, this ignores the string returned by ValidSerialNotFound and
            // makes no retry.
            Boolean _validSerial = ValidateSerial(curLic.SerialNumber, curLic);

            EventHandlerBase eventHandle = EventHandlerAttribute.GetHandlerInstance(type);
            if (eventHandle != null)
            {
                if (_validSerial)
                {
                    eventHandle.ValidSerialFound(type, instance, curLic, this);
                }
                else
                {
                    eventHandle.ValidSerialNotFound(type, instance, curLic, this);
                }
            }
            return _validSerial;
        }

        #endregion
    }

    /// <summary>
    /// Validate a specific Assembly
    /// </summary>
    [Serializable]
    public class LicenseRestrictionAssemblyName : ILicenseRestriction
    {
        private System.Reflection.AssemblyName _assemblyName = new System.Reflection.AssemblyName();

        public System.Reflection.AssemblyName AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            // A match needs the same full name, including version, culture and public key token as
            // AssemblyName formats them; a null name never matches.
            if (_assemblyName != null && type.Assembly.GetName().FullName == _assemblyName.FullName)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

    }

    [Serializable]
    public class LicenseRestrictionEvent : ILicenseRestriction
    {
        /// <summary>
        /// The hash code of this ID is the component number under which this event's state is
        /// stored.
        /// </summary>
        private String _eventID = "";

        public string EventID
        {
            get { return _eventID; }
            set { _eventID = value; }
        }

        [Serializable]
        private class DataStore
        {
            public bool enabled = true;        
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            // State is stored per application and per hash of the event ID, so each event ID keeps
            // its own enabled flag. Missing state means enabled.
            DataStore _dataStore = EasyLicenseProvider.LoadFromStore(curLic.AppID,_eventID.GetHashCode()) as DataStore;

            if(_dataStore==null)
                _dataStore = new DataStore();

            //process only while the event is enabled
            if (_dataStore.enabled)
            {
                bool ret = false;
                EventHandlerBase eventHandle = EventHandlerAttribute.GetHandlerInstance(type);

                if (eventHandle != null)
                {
                    // The handler decides the result and, through the out parameter, whether this
                    // event runs on later checks. With no handler the result is false and the flag
                    // stays true.
                    ret = eventHandle.CustomEvent(type, instance, curLic, this, _eventID, out _dataStore.enabled);
                }

                // The flag is saved after every enabled check.
                EasyLicenseProvider.SaveToStore(curLic.AppID, _eventID.GetHashCode(), _dataStore);
                return ret;
            }

           // Once disabled, the event passes every check without calling the handler.
           return true;
        }

        #endregion
    }

}
