/*
 * Restriction that allows use during a grace period until the application is activated, and ties
 * activation to this machine. Its state, an activated flag and the time the grace period started,
 * is kept in isolated storage under component number 1 of the license's application ID and saved
 * after every check. When the application is not activated, the type's event handler gets the
 * remaining grace time and a ProcessActivation callback. That callback sends the signed license
 * and machine ID to an activation web service and stores any license returned.
 */
using System;
using System.Management;
using System.ComponentModel;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using EasyLicense;

namespace EasyLicense
{
    [Serializable]
    public class LicenseRestrictionActivation : ILicenseRestriction
    {
        [Serializable]
        internal class DataStore
        {
            public bool isActivated = false;
            /// <summary>
            /// Start of the grace period. A new store takes the current time, so the period starts
            /// at the first check.
            /// </summary>
            public DateTime lastTime = DateTime.Now;
        }

        /// <summary>
        /// Default grace period of three hours.
        /// </summary>
        private TimeSpan _gracePeriod = new TimeSpan(3, 0, 0);

        public TimeSpan GracePeriod
        {
            get { return _gracePeriod; }
            set { _gracePeriod = value; }
        }

        internal DataStore GetData(LicenseData curLic)
        {
            // A missing store is created and saved at once, which fixes the start of the grace
            // period to this first call.
            DataStore CurData = EasyLicenseProvider.LoadFromStore(curLic.AppID,1) as DataStore;
            if (CurData == null)
            {
                CurData = new DataStore();
                EasyLicenseProvider.SaveToStore(curLic.AppID,1, CurData);
            }
            return CurData;

        }
        internal void SetData(LicenseData curLic, DataStore _dataStore)
        {
           if (_dataStore != null)
                EasyLicenseProvider.SaveToStore(curLic.AppID,1, _dataStore);            
        }

        #region ILicenseRestriction Members

        public bool ValidateRestriction(System.ComponentModel.LicenseContext context, Type type, object instance, LicenseData curLic, ref bool bRestart)
        {
            DataStore _dataStore = GetData(curLic);
            bool bValid = false;

            MachineID NewID = new MachineID();

            // An activation recorded while the license's machine ID differs from this machine's is
            // dropped, and the grace period restarts from now.
            if (_dataStore.isActivated && NewID.GetMachineID() != curLic.MachineID)
            {
                _dataStore.isActivated = false;
                _dataStore.lastTime = DateTime.Now;
            }

            // Time left in the grace period. For example, a 3-hour period started 1 hour ago
            // leaves 2 hours; the value goes negative once the period has passed. It is computed
            // before the handler runs.
            TimeSpan Left = _gracePeriod - (DateTime.Now - _dataStore.lastTime);

  
            if (!_dataStore.isActivated)
            {
                // Without a handler the result stays Postpone, so an unactivated license can only
                // run down its grace period.
                EventHandlerBase eventHandle = EventHandlerAttribute.GetHandlerInstance(type);
                EventHandlerBase.ActivationResult ret = EventHandlerBase.ActivationResult.Postpone;
                if (eventHandle != null)
                {
                   ret = eventHandle.ActivationEvent(type, instance, curLic, this, Left,new ProcessActivationDelegate(this.ProcessActivation));
                }

                switch (ret)
                {
                    case EventHandlerBase.ActivationResult.Activate:
                        _dataStore.isActivated = true;
                        // Setting bRestart makes GetLicense run the whole candidate list again.
                        bRestart = true;    //restart validation
                        break;
                    case EventHandlerBase.ActivationResult.Postpone:
                        break;
                    default:
                        break;

                }
            }

            if (!_dataStore.isActivated)
            {
                // Unactivated use stays valid only while time remains; at exactly zero it is
                // already invalid.
                bValid = (Left.TotalSeconds > 0);
            }
            else
            {
                bValid = true;
            }

            SetData(curLic, _dataStore);

            return bValid;
        }

        private ProcessActivationResult ProcessActivation(LicenseData curLic, ILicenseRestriction curRestriction, String serviceURL)
        {
            EasyLicense.EasyLicenseActivationService.ActivationService actServ = new EasyLicenseActivationService.ActivationService();
            actServ.Url = serviceURL;

            byte[] NewLicense = null;


            MachineID NewID = new MachineID();

       
            // The service receives the signed license bytes and this machine's ID. A true result
            // counts as Success even when no new license comes back or the returned license fails
            // to parse.
            if (actServ.Activate(curLic.SignedData, NewID.GetMachineID(), out NewLicense))
            {
                if (NewLicense != null)
                {
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(NewLicense);
                    LicenseData lic = LicenseData.LoadLicFile(ms, EasyLicenseProvider.GetKeyProviderList());

                    if (lic != null)
                    {
                        // A returned license that parses is written to isolated storage as an
                        // .elic file.
                        EasyLicenseProvider.SaveLicenseToStore(lic);
                    }
                }
                return ProcessActivationResult.Success;
            }
            return ProcessActivationResult.Failed;
        }

        #endregion
    }
}
