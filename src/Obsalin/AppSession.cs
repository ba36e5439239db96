/*
 * A mutable session object: the constructor gives every flag, counter and list a known starting
 * value, and SetData later swaps in the result and log lists and stamps the time. Other code reads
 * and writes the public properties directly, and nothing here guards or synchronizes them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Obsalin
{
    public class AppSession
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string LastProcess { get; set; }

        public string SearchKeyword { get; set; }

        public string Category { get; set; }

        public int TargetLimit { get; set; }

        public bool IsDebug { get; set; } = false;

        public bool IsLoadImage { get; set; } = false;

        /// <summary>
        /// Paging and scroll counting start at 1, not 0.
        /// </summary>
        public int Page { get; set; } = 1;

        public int ScrollKe { get; set; } = 1;

        public bool IsProcessing { get; set; } = false;

        public bool IsStopScroll { get; set; } = false;

        public AppSettings Cfg { get; set; }

        public List<LeadTarget> Targets { get; set; }

        public List<Lead> Results { get; set; }

        public List<Log> Logs { get; set; }

        public List<string> ListIds { get; set; }

        public List<string> ListIdsStr { get; set; }

        public int JmlInsert { get; set; } = 0;

        public int JmlUpdate { get; set; } = 0;

        public int JmlIgnored { get; set; } = 0;

        /// <summary>
        /// Always written as UTC, by both the constructor and SetData.
        /// </summary>
        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="code"></param>
        /// <param name="name"></param>
        /// <param name="cfg"></param>
        public AppSession(string code, string name, AppSettings cfg)
        {
            Code = code;
            Name = name;
            LastProcess = "";
            SearchKeyword = "";
            Category = "";
            // Without the constructor this would be 0, because the property has no initializer.
            TargetLimit = 10;
            IsDebug = false;
            IsLoadImage = false;
            Page = 1;
            ScrollKe = 1;
            IsProcessing = false;
            IsStopScroll = false;
            Cfg = cfg;
            Targets = new List<LeadTarget>();
            Results = new List<Lead>();
            Logs = new List<Log>();
            ListIds = new List<string>();
            ListIdsStr = new List<string>();
            JmlInsert = 0;
            JmlUpdate = 0;
            JmlIgnored = 0;
            // A new session starts with empty lists, never null ones.
            LastUpdate = DateTime.UtcNow;
        }

        /// <summary>
        /// Stores the given list references as they are, without copying or null checks, so later
        /// changes the caller makes to them show here. Targets, the id lists and the counters are
        /// left unchanged.
        /// </summary>
        public void SetData(List<Lead> results, List<Log> logs)
        {
            Results = results;
            Logs = logs;
            LastUpdate = DateTime.UtcNow;
        }
    }
}
