/*
 * Gathers leads from the site's Cape Verde list and detail pages off the UI thread, and shows them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obsalin
{
    /// <summary>
    /// Scrapes Cape Verde listings on a background task and shows them in a list with a status
    /// line. Start sets the session's processing flag, then runs Gather on the thread pool. Gather
    /// reads list pages from Session.Page upward, collects detail links whose ids are not yet in
    /// Session.ListIds, and fetches each detail page through Fetch, which first waits a random
    /// delay. Each detail page becomes a Lead holding the page title and the first phone-like
    /// number. Report copies the shared results and logs lists into Session and runs Render on the
    /// UI thread through a blocking Invoke, so the worker pauses while the lists are read.
    /// Gathering ends on a page with no new links, at the target limit, or once the form is
    /// disposed, and the finally block then clears the processing flag.
    /// </summary>
    public class FrmExpatriatesComCapeVerde : Form
    {
        /// <summary>
        /// The EXPATRIATES_URL environment variable overrides the base address. It is read once,
        /// when the class is first used.
        /// </summary>
        private static readonly string SiteUrl = Environment.GetEnvironmentVariable("EXPATRIATES_URL") ?? "https://www.expatriates.com";

        public readonly AppSession Session;

        private readonly List<Lead> results = new List<Lead>();

        private readonly List<Log> logs = new List<Log>();

        private readonly Random random = new Random();

        private readonly ListBox listLeads = new ListBox { Dock = DockStyle.Fill };

        private readonly Label labelStatus = new Label { Dock = DockStyle.Bottom };

        public FrmExpatriatesComCapeVerde(Account account, object frmMenu)
        {
            this.Session = new AppSession(account.Code, "", new AppSettings());
            this.Controls.Add(this.listLeads);
            this.Controls.Add(this.labelStatus);
        }

        public void Start()
        {
            // The flag is set before Task.Run returns, so a caller that checks it right after
            // Start already sees true.
            this.Session.IsProcessing = true;
            Task.Run(() => this.Gather());
        }

        public void ResetCount()
        {
            // Only the counters are zeroed. Results and ListIds are kept, so ids already seen are
            // still skipped and counted as ignored.
            this.Session.JmlInsert = 0;
            this.Session.JmlUpdate = 0;
            this.Session.JmlIgnored = 0;
            this.Report();
        }

        private void Gather()
        {
            var cfg = this.Session.Cfg;
            try
            {
                // The loop has no exit condition and leaves only through the returns. For example,
                // page 2 gives "/classifieds/cape-verde/index2.html".
                for (var page = this.Session.Page; ; page++)
                {
                    // Only the starting page uses the list interval. Every later page uses the
                    // next-page interval.
                    var first = page == this.Session.Page;
                    var html = this.Fetch(SiteUrl + "/classifieds/cape-verde/index" + page + ".html", first ? cfg.IntervalListMin : cfg.IntervalNextPageMin, first ? cfg.IntervalListMax : cfg.IntervalNextPageMax);
                    var targets = new List<LeadTarget>();
                    // For href="/cls/101.html", group 1 is "/cls/101.html" and group 2 is "101".
                    foreach (Match match in Regex.Matches(html, "href=\"(/cls/(\\d+)\\.html)\""))
                    {
                        var id = match.Groups[2].Value;
                        if (this.Session.ListIds.Contains(id))
                        {
                            this.Session.JmlIgnored++;
                            continue;
                        }
                        targets.Add(new LeadTarget { Id = id, Url = SiteUrl + match.Groups[1].Value });
                    }
                    // A failed download yields "" from Fetch and so no matches, and this ends
                    // gathering just as a page whose links were all seen does.
                    if (targets.Count == 0)
                    {
                        return;
                    }
                    this.Session.Targets.AddRange(targets);
                    foreach (var target in targets)
                    {
                        var detail = this.Fetch(target.Url, cfg.IntervalDetailMin, cfg.IntervalDetailMax);
                        // Fetch returns "" once the form is disposed, and this check stops the run
                        // instead of storing an empty lead.
                        if (this.IsDisposed)
                        {
                            return;
                        }
                        // The dot does not match a newline, so a title that spans lines gives "".
                        // Tags become spaces before the phone search, which needs a leading
                        // optional "+", a digit, at least six digits or spaces, and a final digit,
                        // as in "+238 991 23 45". No match gives "".
                        var lead = new Lead
                        {
                            Id = target.Id,
                            Title = Regex.Match(detail, "<title>(.*?)</title>").Groups[1].Value,
                            Phone = Regex.Match(Regex.Replace(detail, "<[^>]*>", " "), @"\+?\d[\d ]{6,}\d").Value,
                            Url = target.Url,
                        };
                        // A skipped lead's id is still added to ListIds below, so its page is not
                        // fetched again.
                        if (cfg.IsSaveOnlyHasPhone && lead.Phone == "")
                        {
                            this.Session.JmlIgnored++;
                        }
                        else
                        {
                            this.results.Add(lead);
                            this.Session.JmlInsert++;
                        }
                        this.Session.ListIds.Add(target.Id);
                        this.Report();
                        // The count covers every lead kept since the form was built, because
                        // results is never cleared.
                        if (this.results.Count >= this.Session.TargetLimit)
                        {
                            return;
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including a non-WebException thrown from Fetch or Invoke, so
                // pollers of IsProcessing do not wait forever.
                this.Session.IsProcessing = false;
                this.Report();
            }
        }

        private string Fetch(string url, int min, int max)
        {
            // The upper bound is exclusive, so max + 1 makes the wait range inclusive. For
            // example, min 2 and max 5 gives 2 to 5 seconds, and 0 and 0 gives no wait.
            Thread.Sleep(this.random.Next(min, max + 1) * 1000);
            if (this.IsDisposed)
            {
                return "";
            }
            this.Session.LastProcess = url;
            this.logs.Add(new Log { Time = DateTime.Now, Message = url });
            this.Report();
            try
            {
                // Only a WebException is caught and logged as "". Any other error leaves Gather
                // through its finally block.
                using (var web = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return web.DownloadString(url);
                }
            }
            catch (WebException e)
            {
                this.logs.Add(new Log { Time = DateTime.Now, Message = e.Message });
                return "";
            }
        }

        private void Report()
        {
            this.Session.SetData(this.results, this.logs);
            // Invoke needs a window handle, so before the form is shown only Session gets the
            // data.
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.Invoke((Action)this.Render);
            }
        }

        private void Render()
        {
            // A fresh array is assigned each time, so the list always shows the whole result set.
            this.listLeads.DataSource = this.results.Select(l => l.Title + "  " + l.Phone + "  " + l.Url).ToArray();
            var log = this.logs.LastOrDefault();
            // With no log yet, the null-conditional parts print as empty.
            this.labelStatus.Text = "Insert: " + this.Session.JmlInsert + "  Update: " + this.Session.JmlUpdate + "  Ignored: " + this.Session.JmlIgnored + "  " + log?.Time + " " + log?.Message;
        }
    }
}
