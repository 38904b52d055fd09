/*
 * Groups an applicant's qualifications into separate lists: plicenseList strings, License records
 * in three lists (licenseList, languageLicenseList and generalLicenseList), and Award records. It
 * also keeps flags for which kinds exist, a count and scores. Each list starts empty, and each
 * setter stores the caller's list reference rather than a copy. License keeps its date both as
 * text and as a DateTime.
 */
using System;
using System.Collections.Generic;

namespace ValreVio.Applicant
{
    [Serializable]
    public class LicenseInfo
    {
        private List<string> _plicenseList = new List<string>();
        private List<License> _licenseList = new List<License>();
        private List<License> _languageLicenseList = new List<License>();
        private List<License> _generalLicenseList = new List<License>();
        private List<Award> _awardList = new List<Award>();
        public int order { get; set; }
        public int score { get; set; }
        public bool hasLicenseInfo { get; set; }
        public bool hasLanguageInfo { get; set; }
        public bool hasAwardInfo { get; set; }
        /// <summary>
        /// licenseCount is a separate value that holds whatever a caller stores; it is not derived
        /// from licenseList.Count here.
        /// </summary>
        public int licenseCount{ get; set; }
        public int lanScore { get; set; }

        public List<string> plicenseList
        {
            get => _plicenseList;
            set
            {
                _plicenseList = value;
            }
        }
        public List<License> licenseList
        {
            get => _licenseList;
            set 
            {
                _licenseList = value;
            }
        }
        public List<License> languageLicenseList
        {
            get => _languageLicenseList;
            set 
            {
                _languageLicenseList = value;
            }
        }
        public List<License> generalLicenseList
        {
            get => _generalLicenseList;
            set
            {
                _generalLicenseList = value;
            }
        }
        public List<Award> awardList
        {
            get => _awardList;
            set 
            {
                _awardList = value;
            }
        }
    }

    [Serializable]
    public class License
    {
        public string name { get; set; }
        public string result { get; set; }
        public string date { get; set; }
        public string kind { get; set; }
        public string host { get; set; }
        public int score { get; set; }
        public string level { get; set; }
        /// <summary>
        /// getDate is a DateTime separate from the date string; nothing here parses one into the
        /// other, so the two can differ.
        /// </summary>
        public DateTime getDate { get; set; }
    }

    [Serializable]
    public class Award
    {
        public string nameInstitution { get; set; }
        public DateTime getDate { get; set; }
    }
}
