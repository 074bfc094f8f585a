/*
 * TestField holds one entry of CheckProvider's soft-check list: the error code, the page order and
 * field name that identify the field, how many times the warning has been shown, and the value
 * that was checked. Its properties read and write the private fields directly, with no checks.
 */
namespace eFLOW
{
    public class TestField
    {
        private int _errorCode = 0;
        private int _currentPageNumber = 0;
        private string _currentFieldName = string.Empty;
        /// <summary>
        /// Stays 0 when the four-argument constructor is used; the five-argument one sets it.
        /// </summary>
        private int _counter = 0;
        /// <summary>
        /// CheckProvider compares this with the field's current contents to decide whether the
        /// count restarts.
        /// </summary>
        private string _lastFieldValue = string.Empty;

        public int ErrorCode
        {
            get
            {
                return _errorCode;
            }
            set
            {
                _errorCode = value;
            }
        }

        public int CurrentPageNumber
        {
            get
            {
                return _currentPageNumber;
            }
            set
            {
                _currentPageNumber = value;
            }
        }
        public string CurrentFieldName
        {
            get
            {
                return _currentFieldName;
            }
            set
            {
                _currentFieldName = value;
            }
        }

        public int Counter
        {
            get
            {
                return _counter;
            }
            set
            {
                _counter = value;
            }
        }
        public string LastFieldValue
        {
            get
            {
                return _lastFieldValue;
            }
            set
            {
                _lastFieldValue = value;
            }
        }

        public TestField(int errorCode, int currentPageNumber, string currentFieldName, string lastFieldValue)
        {
            _errorCode = errorCode;
            _currentPageNumber = currentPageNumber;
            _currentFieldName = currentFieldName;
            _lastFieldValue = lastFieldValue;
        }
        /// <summary>
        /// Runs the four-argument constructor first, then overwrites the counter with
        /// counterStatus.
        /// </summary>
        public TestField(int errorCode, int currentPageNumber, string currentFieldName, string lastFieldValue, int counterStatus) : this(errorCode, currentPageNumber, currentFieldName, lastFieldValue)
        {
            _counter = counterStatus;
        }
    }
}
