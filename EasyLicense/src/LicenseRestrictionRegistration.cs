/*
 * Registration restriction that consults the type's event handler until the license is registered,
 * keeping its state in per-application store slot 0. ValidateRestriction loads that state through
 * GetData and decides whether a prompt is due. It then maps the handler's result to pass or fail
 * according to IsMandatory and writes the state back. ProcessRegistration is passed to the handler
 * as a callback; it sends the signed license and the serial to a registration web service.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;

namespace EasyLicense
{
    [Serializable]
    public class LicenseRestrictionRegistration : ILicenseRestriction
    {
        /// <summary>
        /// Persisted per application: whether registration is done, whether prompting is still
        /// active, and when the last prompt happened.
        /// </summary>
        [Serializable]
        internal class DataStore
        {
            public bool registered = false;
            public bool enabled = true;
            public DateTime lastTime = DateTime.Now;
        }

        bool _mandatory = false;
        /// <summary>
        /// Seven days. Once prompting is disabled, it resumes after this much time has passed since
        /// lastTime.
        /// </summary>
        TimeSpan _ignorePeriod = new TimeSpan(7,0,0,0);
        // internal function to load data from local storage
        internal DataStore GetData(LicenseData curLic)
        {
            // A missing entry, or one of another type, gives null, so a default record is created
            // and saved at once.
            DataStore _dataStore = EasyLicenseProvider.LoadFromStore(curLic.AppID, 0) as DataStore;

            if (_dataStore == null)
            {
                _dataStore = new DataStore();
                EasyLicenseProvider.SaveToStore(curLic.AppID, 0, _dataStore);
            }
            return _dataStore;
        }

        // internal function to save data to local storage
        internal void SetData(LicenseData curLic, DataStore _dataStore)
        {
            if (_dataStore != null)
            {
                EasyLicenseProvider.SaveToStore(curLic.AppID, 0, _dataStore);
            }
        }

        public bool IsRegistered(LicenseData curLic)
        {
            return GetData(curLic).registered;
        }

        public bool IsMandatory
        {
            get { return _mandatory; }
            set { _mandatory = value; }
        }

        public TimeSpan IgnorePeriod
        {
            get { return _ignorePeriod; }
            set { _ignorePeriod = value; }
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(LicenseContext context, Type type, object instance,
            LicenseData curLic, ref bool bRestart)
        {
            // The handler is consulted only when the license is not registered and prompting is
            // either enabled or was disabled longer than IgnorePeriod ago. Otherwise the check
            // passes with no prompt. Example: if prompting was disabled three days ago and the
            // period is seven days, the check passes silently.
            DataStore _dataStore = GetData(curLic);

            // check to see if serial has been processed before
            if (_dataStore.registered == false && 
            (_dataStore.enabled == true || 
                (_dataStore.enabled == false && (DateTime.Now - _dataStore.lastTime > this._ignorePeriod))))
            {
                bool bValid = false;

                //
                // call the event interface if available
                //
                EventHandlerBase eh = EventHandlerAttribute.GetHandlerInstance(type);
                // Without a handler the result stays Postpone, which passes only when the
                // restriction is not mandatory.
                EventHandlerBase.RegistrationResult regRes = EventHandlerBase.RegistrationResult.Postpone;
                NameValueCollection regValues = new NameValueCollection();

                if (eh != null)
                    regRes = eh.RegistrationEvent(type, instance, curLic, this, "Serial#", new ProcessRegistrationDelegate(this.ProcessRegistration));

                // Stamped before the switch so the ignore period counts from this prompt.
                _dataStore.lastTime = DateTime.Now;

                switch (regRes)
                {
                    case EventHandlerBase.RegistrationResult.Register:
                        // user wants to complete registration
                        _dataStore.registered = true;
                        bRestart = true;
                        bValid = true;
                        break;

                    case EventHandlerBase.RegistrationResult.DoNotRegister:
                        // user has decided not to register now (time out on dialog)
                        // this is a failure if the restriction is mandatory
                        // but ok otherwise, disable and postpone check
                        if (_mandatory == true)
                            bValid = false;
                        else
                        {
                            _dataStore.enabled = false;
                            // A year-9000 timestamp makes DateTime.Now minus lastTime negative, so
                            // the ignore period never elapses and prompting stays off.
                            _dataStore.lastTime = new DateTime(9000, 1, 1);
                            bValid = true;
                        }
                        break;

                    case EventHandlerBase.RegistrationResult.Postpone:
                    default:
                        // user does not want to register/has not registered yet
                        // this is a failure if the restriction is mandatory
                        // but ok otherwise, postpone check
                        // disable and postpone check
                        if (_mandatory == true)
                            bValid = false;
                        else
                        {
                            // lastTime keeps the stamp set above, so prompting returns after
                            // IgnorePeriod.
                            _dataStore.enabled = false;
                            bValid = true;
                        }
                        break;
                }
                // Saved on every path through the prompt branch, including a mandatory failure.
                SetData(curLic, _dataStore);
                return bValid;
            }
            else
            {
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Returns Success whenever the service reports true, even if no new license comes back or
        /// it fails to load.
        /// </summary>
        private ProcessRegistrationResult ProcessRegistration(LicenseData curLic, ILicenseRestriction curRestriction, string curSerial, string serviceURL, NameValueCollection registrationValues)
        {
            EasyLicenseRegistrationService.RegistrationService _service = new EasyLicense.EasyLicenseRegistrationService.RegistrationService();
            _service.Url = serviceURL;
            byte[] newLicData = null;

            if (_service.Register(curLic.SignedData, curSerial, registrationValues.ToString(), out newLicData) == true)
            {
                if (newLicData != null)
                {
                    System.IO.MemoryStream ms;
                    ms = new System.IO.MemoryStream(newLicData);
                    // A returned license is parsed with the same key providers used for files and
                    // handed to the provider's license store.
                    LicenseData newLic = LicenseData.LoadLicFile(ms, EasyLicenseProvider.GetKeyProviderList());
                    if (newLic != null)
                        EasyLicenseProvider.SaveLicenseToStore(newLic);
                }
                return ProcessRegistrationResult.Success;
            }
            else
                return ProcessRegistrationResult.Failed;
        }
    }
}
