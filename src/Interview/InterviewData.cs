/*
 * Plain data holder for one interview definition: its text fields, question list and flags.
 */
using System;
using System.Collections.Generic;

namespace Interview
{
    public class InterviewData
    {
        /// <summary>
        /// Text fields default to empty and questionList to an empty list, so they are never null
        /// on a new instance; companyID starts null.
        /// </summary>
        public string title { get; set; } = "";
        public string category { get; set; } = "";
        public string memo { get; set; } = "";
        public string manager { get; set; } = "";
        public string writer { get; set; } = "";
        public List<string> questionList { get; set; } = new List<string>();
        public DateTime registerDate { get; set; }
        public string companyID { get; set; }
        public int idx { get; set; }
        /// <summary>
        /// Both flags start true; isEdit starts false.
        /// </summary>
        public bool isOpportunity { get; set; } = true;
        public bool isAI { get; set; } = true;
        public bool isEdit { get; set; }
        public int order { get; set; }
    }
}
