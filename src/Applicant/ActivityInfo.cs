/*
 * Holds an applicant's activity entries with an order and a score; both classes are Serializable.
 */
using System;
using System.Collections.Generic;

namespace ValreVio.Applicant
{
    [Serializable]
    public class ActivityInfo
    {
        /// <summary>
        /// Starts as an empty list, so readers get a non-null list unless a caller assigns null
        /// through the setter.
        /// </summary>
        private List<Activity> _activityList = new List<Activity>();
        public int order { get; set; }
        public int score { get; set; }
        public List<Activity> activityList
        {
            get => _activityList;
            set 
            {
                _activityList = value;
            }
        }
    }

    [Serializable]
    public class Activity
    {
        public string content { get; set; }
        public string kind { get; set; }
        public string institution { get; set; }
        public string date { get; set; }
    }
}
