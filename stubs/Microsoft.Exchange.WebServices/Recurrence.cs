// Part of the stand-in for the EWS Managed API and the Office 365 mailbox: see ExchangeService.cs.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum DayOfTheWeek { Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday }
    public enum DayOfTheWeekIndex { First, Second, Third, Fourth, Last }
    public enum Month { January = 1, February, March, April, May, June, July, August, September, October, November, December }

    /// <summary>
    /// A recurrence pattern and its range: it ends on EndDate, after NumberOfOccurrences, or never (neither set).
    /// </summary>
    public abstract class Recurrence
    {
        private DateTime? m_dtEndDate;
        private int? m_iNumberOfOccurrences;

        internal Recurrence(DateTime p_dtStartDate)
        {
            StartDate = p_dtStartDate;
        }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate
        {
            get { return m_dtEndDate; }
            set
            {
                m_dtEndDate = value;
                m_iNumberOfOccurrences = null;
            }
        }

        public int? NumberOfOccurrences
        {
            get { return m_iNumberOfOccurrences; }
            set
            {
                if (value < 1)
                    throw new ArgumentException("NumberOfOccurrences must be greater than 0.");
                m_iNumberOfOccurrences = value;
                m_dtEndDate = null;
            }
        }

        public void NeverEnds()
        {
            m_dtEndDate = null;
            m_iNumberOfOccurrences = null;
        }

        public abstract class IntervalPattern : Recurrence
        {
            private int m_iInterval;

            internal IntervalPattern(DateTime p_dtStartDate, int p_iInterval) : base(p_dtStartDate)
            {
                Interval = p_iInterval;
            }

            public int Interval
            {
                get { return m_iInterval; }
                set
                {
                    if (value < 1)
                        throw new ArgumentOutOfRangeException("Interval", "The interval must be greater than or equal to 1.");
                    m_iInterval = value;
                }
            }
        }

        public sealed class DailyPattern : IntervalPattern
        {
            /// <summary>
            /// The start date defaults to today here, while the library's parameterless constructor
            /// leaves the start date unset.
            /// </summary>
            public DailyPattern() : base(DateTime.Today, 1)
            {
            }

            public DailyPattern(DateTime startDate, int interval) : base(startDate, interval)
            {
            }
        }

        public sealed class WeeklyPattern : IntervalPattern
        {
            public WeeklyPattern(DateTime startDate, int interval, params DayOfTheWeek[] daysOfTheWeek) : base(startDate, interval)
            {
                DaysOfTheWeek = new List<DayOfTheWeek>(daysOfTheWeek ?? new DayOfTheWeek[0]);
            }

            public List<DayOfTheWeek> DaysOfTheWeek { get; }
        }

        public sealed class MonthlyPattern : IntervalPattern
        {
            public MonthlyPattern(DateTime startDate, int interval, int dayOfMonth) : base(startDate, interval)
            {
                if (dayOfMonth < 1 || dayOfMonth > 31)
                    throw new ArgumentOutOfRangeException("dayOfMonth", "DayOfMonth must be between 1 and 31.");
                DayOfMonth = dayOfMonth;
            }

            public int DayOfMonth { get; }
        }

        public sealed class RelativeMonthlyPattern : IntervalPattern
        {
            public RelativeMonthlyPattern(DateTime startDate, int interval, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex dayOfTheWeekIndex) : base(startDate, interval)
            {
                DayOfTheWeek = dayOfTheWeek;
                DayOfTheWeekIndex = dayOfTheWeekIndex;
            }

            public DayOfTheWeek DayOfTheWeek { get; }
            public DayOfTheWeekIndex DayOfTheWeekIndex { get; }
        }

        public sealed class YearlyPattern : Recurrence
        {
            public YearlyPattern(DateTime startDate, Month month, int dayOfMonth) : base(startDate)
            {
                if (dayOfMonth < 1 || dayOfMonth > 31)
                    throw new ArgumentOutOfRangeException("dayOfMonth", "DayOfMonth must be between 1 and 31.");
                Month = month;
                DayOfMonth = dayOfMonth;
            }

            public Month Month { get; }
            public int DayOfMonth { get; }
        }

        public sealed class RelativeYearlyPattern : Recurrence
        {
            public RelativeYearlyPattern(DateTime startDate, Month month, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex dayOfTheWeekIndex) : base(startDate)
            {
                Month = month;
                DayOfTheWeek = dayOfTheWeek;
                DayOfTheWeekIndex = dayOfTheWeekIndex;
            }

            public Month Month { get; }
            public DayOfTheWeek DayOfTheWeek { get; }
            public DayOfTheWeekIndex DayOfTheWeekIndex { get; }
        }
    }
}
