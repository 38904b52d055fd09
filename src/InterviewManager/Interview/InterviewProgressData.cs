/*
 * Holds one interview progress row as plain strings. Each property reads and writes its own
 * backing field, with no validation, conversion or change notification.
 */
namespace InterviewManager.Interview
{
    public class InterviewProgressData
    {
        private string _date;
        public string date
        {
            get { return _date; }
            set { _date = value; }
        }
        /// <summary>
        /// Start and end dates are kept as text; nothing here parses them or checks that start
        /// comes before end.
        /// </summary>
        private string _startDate;
        public string startDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }
        private string _endDate;
        public string endDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }
        private string _title;
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }
        private string _name;
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _photo;
        public string photo
        {
            get { return _photo; }
            set { _photo = value; }
        }
        /// <summary>
        /// Age is stored as a string, not a number, like every other value here.
        /// </summary>
        private string _age;
        public string age
        {
            get { return _age; }
            set { _age = value; }
        }
        private string _phone;
        public string phone
        {
            get { return _phone; }
            set { _phone = value; }
        }
        private string _status;
        public string status
        {
            get { return _status; }
            set { _status = value; }
        }
        /// <summary>
        /// ai_result is opaque text to this class, with no fixed format checked.
        /// </summary>
        private string _ai_result;
        public string ai_result
        {
            get { return _ai_result; }
            set { _ai_result = value; }
        }
        private string _manager;
        public string manager
        {
            get { return _manager; }
            set { _manager = value; }
        }
        /// <summary>
        /// Personal questions use three fixed slots, each null until it is set.
        /// </summary>
        private string _personalQuestion1;
        public string personalQuestion1
        {
            get { return _personalQuestion1; }
            set { _personalQuestion1 = value; }
        }
        private string _personalQuestion2;
        public string personalQuestion2
        {
            get { return _personalQuestion2; }
            set { _personalQuestion2 = value; }
        }
        private string _personalQuestion3;
        public string personalQuestion3
        {
            get { return _personalQuestion3; }
            set { _personalQuestion3 = value; }
        }
    }
}
