/*
 * Holds Hodingtech entries, each one content string, plus a score and an order.
 */
using System;
using System.Collections.Generic;

namespace ValreVio.Applicant
{
    [Serializable]
    public class HodingtechInfo
    {
        private List<Hodingtech> _hodingtechList = new List<Hodingtech>();
        public int score { get; set; }
        public int order { get; set; }
        public List<Hodingtech> hodingtechList
        {
            get => _hodingtechList;
            // The setter keeps the given list reference, so later changes made by the caller show
            // up here.
            set 
            {
                _hodingtechList = value;
            }
        }
    }

    [Serializable]
    public class Hodingtech
    {
        public string content { get; set; }
    }
}
