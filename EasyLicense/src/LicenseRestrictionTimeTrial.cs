/*
 * Time-trial restriction that passes while less than TrialTime has elapsed since the first check
 * for the application; TrialTime defaults to seven days. The start time and last-check time live
 * in store slot 2 and are saved on every call. The type's event handler, if present, is told the
 * outcome and the remaining time.
 */
using System;
using System.ComponentModel;

namespace EasyLicense
{
    [Serializable]
    public class LicenseRestrictionTimeTrial : ILicenseRestriction
    {
        TimeSpan _trialTime = new TimeSpan(7, 0, 0, 0);
        public TimeSpan TrialTime
        {
            get { return _trialTime; }
            set { _trialTime = value; }
        }
        #region ILicenseRestriction Members
        public bool ValidateRestriction(LicenseContext context, Type type, object instance,
            LicenseData curLic, ref bool bRestart)
        {
            DataStore _dataStore = EasyLicenseProvider.LoadFromStore(curLic.AppID, 2)
                as DataStore;

            // First call: the trial starts now.
            if (_dataStore == null)
            {
                _dataStore = new DataStore();
                _dataStore.startTime = DateTime.Now;
                _dataStore.lastTime = DateTime.Now;
            }
            TimeSpan diffTime = DateTime.Now - _dataStore.startTime;
            TimeSpan times = DateTime.Now - _dataStore.lastTime;
            _dataStore.lastTime = DateTime.Now;
            EasyLicenseProvider.SaveToStore(curLic.AppID, 2, _dataStore);
 
            bool bValid = false;
            // times is negative when the clock is earlier than the last saved check, and that
            // fails the trial. Example: setting the clock back one hour gives -60 minutes.
            if (diffTime < this.TrialTime && times.TotalMinutes >= 0)
                bValid = true;

            //
            // call the event interface if available
            //
            EventHandlerBase eh = EventHandlerAttribute.GetHandlerInstance(type);
            if (eh != null)
                eh.TrialLicenseEvent(type, instance, curLic, this, bValid, this.TrialTime - diffTime);

            return bValid;
        }
        #endregion

        [Serializable]
        class DataStore
        {
            public DateTime startTime;
            public DateTime lastTime;
        }
    }
}
