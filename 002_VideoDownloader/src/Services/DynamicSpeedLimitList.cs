using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VideoDownloader.Services
{
    public class DynamicSpeedLimitList
    {
        #region Properties

        /// <summary>
        /// Both "unlimited" strings share one resource text, so speed and download limits display
        /// and parse "unlimited" the same way.
        /// </summary>
        public static string SpeedUnlimitedString => DorteTra.Unlimited;
        public static string DownloadsUnlimitedString => DorteTra.Unlimited;

        /// <summary>
        /// The setter parses the text and rebuilds the choice list and raises CollectionChanged
        /// only when the parsed value differs from the stored one.
        /// </summary>
        public string CurrentSpeedLimitString
        {
            get
            {
                return IntToStringSpeedLimitsConverter(_currentSpeed);
            }

            set
            {
                int transformed = StringToIntSpeedLimitsConverter(value);
                if (transformed != _currentSpeed)
                {
                    _currentSpeed = transformed;
                    ChangeSpeedLimitCollection();
                    OnCollectionChanged();
                }
            }
        }

        /// <summary>
        /// Goes through the string form so that 0 and the "unlimited" text stay interchangeable in
        /// both directions.
        /// </summary>
        public int CurrentSpeedLimit
        {
            get
            {                
                return StringToIntSpeedLimitsConverter(CurrentSpeedLimitString);
            }

            set
            {
                CurrentSpeedLimitString = IntToStringSpeedLimitsConverter(value);
            }
        }

        #endregion Properties

        #region Variables

        private List<int> _speedLimits;
        private int _currentSpeed;
        /// <summary>
        /// Moving cursors used by AddElements to step upward and downward from the current speed.
        /// </summary>
        private int _newSLimitElementBeforeCurrent;
        private int _newSLimitElementAfterCurrent;
        private List<int> _deltasForSpeedLimitCollection;

        #endregion Variables

        #region Events

        public delegate void CollectionChangedEventHandler();
        public event CollectionChangedEventHandler CollectionChanged;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Initializes a new DynamicSpeedLimitList using a string as its initial current speed.
        /// </summary>
        /// <param name="currentSpeed">Current Speed given as a string.</param>
        public DynamicSpeedLimitList(string currentSpeed)
        {
            _speedLimits = new List<int>();
            // Step multipliers, applied in this order. Each is scaled by GetModifiedDelta, so
            // larger speeds get coarser steps.
            _deltasForSpeedLimitCollection = new List<int> { 1, 1, 5, 10, 25, 50 };
            // Set directly, so that an unlimited (0) start, equal to the field's default, still builds its list.
            _currentSpeed = StringToIntSpeedLimitsConverter(currentSpeed);
            ChangeSpeedLimitCollection();
        }

        #endregion Constructors

        #region Statics
        /// <summary>
        /// Converts a string to a valid int value. If the given value is Unlimited, it assigns 0 (zero) to the returned value.
        /// If the value is not correct, it returns -1.
        /// </summary>
        public static int StringToIntSpeedLimitsConverter(string value)
        {
            if (IsSpeedUnlimited(value))
                return 0;
            try
            {
                return Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Converts an int value to a valid string. If the value given is zero, then SpeedUnlimitedString is the one assigned to the output.
        /// </summary>
        public static string IntToStringSpeedLimitsConverter(int value)
        {
            return value == 0 ? SpeedUnlimitedString : value.ToString();
        }

        /// <summary>
        /// Converts a string to a valid int value. If the given value is Unlimited, it assigns 0 (zero) to the returned value.
        /// If the value is not correct, it returns 0.
        /// </summary>
        public static int StringToIntDownloadsLimitsConverter(string value)
        {
            if (IsDownloadsUnlimited(value))
                return 0;
            try
            {
                return Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Converts an int value to a valid string. If the value given is zero, then DownloadsUnlimitedString is the one assigned to the output.
        /// </summary>
        public static string IntToStringDownloadsLimitsConverter(int value)
        {
            return value == 0 ? DownloadsUnlimitedString : value.ToString();
        }

        #endregion Statics

        #region Public methods

        /// <summary>
        /// Returns elements to fill a speed limit combo box
        /// </summary>
        public ObservableCollection<string> GetList(int currentSpeed)
        {
            return CreateStringCollection(_speedLimits);
        }

        /// <summary>
        /// Returns elements to fill a speed limit combo box
        /// </summary>
        public ObservableCollection<string> GetList(string currentSpeed)
        {
            return GetList(StringToIntSpeedLimitsConverter(currentSpeed));
        }

        /// <summary>
        /// Returns elements to fill a speed limit combo box taking into account the currentSpeed property
        /// </summary>
        public ObservableCollection<string> GetList()
        {
            return CreateStringCollection(_speedLimits);
        }

        public bool IsUnlimited()
        {
            return IsSpeedUnlimited(IntToStringSpeedLimitsConverter(_currentSpeed));
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Result order is the "unlimited" text, then an empty entry, then the numeric limits in
        /// list order.
        /// </summary>
        private ObservableCollection<string> CreateStringCollection(List<int> speedLimits)
        {
            ObservableCollection<string> stringSpeedLimits = new ObservableCollection<string>();

            foreach (string speedLimitText in speedLimits.ConvertAll(IntToStringSpeedLimitsConverter))
            {
                stringSpeedLimits.Add(speedLimitText);
            }
            stringSpeedLimits.Insert(0, string.Empty);
            stringSpeedLimits.Insert(0, SpeedUnlimitedString);

            return stringSpeedLimits;
        }

        private static bool IsSpeedUnlimited(string value)
        {
            return string.Equals(value, SpeedUnlimitedString, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsDownloadsUnlimited(string value)
        {
            return string.Equals(value, DownloadsUnlimitedString, StringComparison.InvariantCultureIgnoreCase);
        }
        private void OnCollectionChanged()
        {
            CollectionChanged?.Invoke();
        }

        /// <summary>
        /// Speed 0 gets the fixed list; any other value gets a list built around that value.
        /// </summary>
        private void ChangeSpeedLimitCollection()
        {
            if (IsUnlimited())
                SetSpeedLimitCollection();
            else
                UpdateSpeedLimitCollection();
        }

        /// <summary>
        /// Fixed list from 1000 down to 100 in steps of 100, largest first.
        /// </summary>
        private void SetSpeedLimitCollection()
        {
            _speedLimits = new List<int>();
            for (int i = 10; i >= 1; i--)
                _speedLimits.Add(i * 100);
        }

        private void UpdateSpeedLimitCollection()
        {
            _speedLimits = new List<int> { _currentSpeed };
            AddElements();
        }

        /// <summary>
        /// Builds a descending list centred on the current speed. With 250 the scale is 5, the
        /// steps are 5, 5, 25, 50, 125, 250, and the result is 500, 375, 300, 275, 260, 255, 250,
        /// 245, 240, 225, 200, 125.
        /// </summary>
        private void AddElements()
        {
            _newSLimitElementBeforeCurrent = _currentSpeed;
            _newSLimitElementAfterCurrent = _currentSpeed;
            foreach (int deltaMultiplier in _deltasForSpeedLimitCollection)
            {
                AddElementBeforeCurrent(deltaMultiplier * GetModifiedDelta(_currentSpeed));
                AddElementAfterCurrent(deltaMultiplier * GetModifiedDelta(_currentSpeed));
            }
        }

        /// <summary>
        /// Rounds the cursor up to the next multiple of delta, or adds a full delta if it is
        /// already a multiple. The new value goes to the front, which keeps the list descending.
        /// </summary>
        private void AddElementBeforeCurrent(int delta)
        {
            int rest = _newSLimitElementBeforeCurrent % delta;
            _newSLimitElementBeforeCurrent += rest == 0 ? delta : delta - rest;

            if (!_speedLimits.Contains(_newSLimitElementBeforeCurrent))
                _speedLimits.Insert(0, _newSLimitElementBeforeCurrent);
        }

        /// <summary>
        /// Rounds the cursor down to the previous multiple of delta. Values that are already
        /// present, or that are zero or below, are skipped, so small speeds yield a shorter tail.
        /// </summary>
        private void AddElementAfterCurrent(int delta)
        {
            int rest = _newSLimitElementAfterCurrent % delta;
            _newSLimitElementAfterCurrent -= rest == 0 ? delta : rest;

            if (!_speedLimits.Contains(_newSLimitElementAfterCurrent) && _newSLimitElementAfterCurrent > 0)
                _speedLimits.Add(_newSLimitElementAfterCurrent);
        }

        /// <summary>
        /// The scale comes from the current speed: up to 100 gives 1, up to 500 gives 5, up to 1000
        /// gives 10, up to 3000 gives 20, and above that 50.
        /// </summary>
        private int GetModifiedDelta(int currentSpeed)
        {
            if (currentSpeed <= 100)
                return 1;
            if (currentSpeed <= 500)
                return 5;
            if (currentSpeed <= 1000)
                return 10;
            if (currentSpeed <= 3000)
                return 20;

            return 50;
        }

        #endregion Private methods
    }
}
