/*
 * Holds an applicant's preference entries, each a title and content pair, with an order and a
 * score.
 */
using System;
using System.Collections.Generic;

namespace ValreVio.Applicant
{
    [Serializable]
    public class PreferenceInfo
    {
        /// <summary>
        /// Empty by default, so callers can add to preferenceList without creating it first.
        /// </summary>
        private List<Preference> _preferenceList = new List<Preference>();
        public int order { get; set; }
        public int score { get; set; }
        public List<Preference> preferenceList
        {
            get => _preferenceList;
            set
            {
                _preferenceList = value;
            }
        }
    }

    [Serializable]
    public class Preference
    {
        public string title { get; set; }
        public string content { get; set; }
    }
}
