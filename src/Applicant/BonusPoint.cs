/*
 * Three yes/no flags for an applicant's bonus points, all false by default.
 */
using System;

namespace ValreVio.Applicant
{
    [Serializable]
    public class BonusPoint
    {
        public bool isWarVeteran { get; set; }
        public bool isFinishedMilitary { get; set; }
        public bool isSupport { get; set; }
    }
}
