// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.LogEntry: only the members the
// service sets.
namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class LogEntry
    {
        private ICollection<string> mCategories = new List<string>();

        public int EventId { get; set; }

        public int Priority { get; set; }

        public TraceEventType Severity { get; set; }

        public ICollection<string> Categories
        {
            get { return mCategories; }
            set { mCategories = value; }
        }

        public string Message { get; set; }

        public string Title { get; set; }

        public string MachineName { get; set; }

        public override string ToString()
        {
            // Unlike the library's LogEntry, which keeps a TimeStamp from when the entry is made,
            // this stub stamps the local time when ToString is called.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " EventId: " + EventId + ", Priority: " + Priority
                + ", Severity: " + Severity + ", Categories: " + String.Join(",", Categories) + ", Machine: " + MachineName
                + ", Title: " + Title + ", Message: " + Message;
        }
    }
}
