/*
 * The plug-in's jobs through AppPlugin as the host builds it, against the stand-in site.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Obsalin;
using Xunit;

/// <summary>
/// Drives the plug-in the way the host does, with waits set to zero except an optional list-page
/// wait. Each fact starts a run and polls the session until gathering clears IsProcessing, then
/// checks results, counters and logs.
/// </summary>
public class Tests
{
    /// <summary>
    /// xUnit builds a new Tests object for each fact, so every fact gets its own plugin and
    /// session.
    /// </summary>
    private readonly AppPlugin plugin = new AppPlugin(new Account { Code = "cv", Id = 7 }, new Form());

    private AppSession Run(int interval = 0, bool stop = false)
    {
        var session = this.plugin.FrmPlugin.Session;
        var cfg = session.Cfg;
        // A nonzero list interval gives Stop a window before the first download.
        cfg.IntervalListMin = cfg.IntervalListMax = interval;
        cfg.IntervalNextPageMin = cfg.IntervalNextPageMax = cfg.IntervalDetailMin = cfg.IntervalDetailMax = 0;
        this.plugin.Start();
        Assert.True(session.IsProcessing);
        if (stop)
        {
            this.plugin.Stop();
        }
        // There is no timeout, so the test hangs if the flag is never cleared.
        while (session.IsProcessing)
        {
            Thread.Sleep(20);
        }
        return session;
    }

    [Fact]
    public void NameJoinsCodeAndId()
    {
        var name = this.plugin.Name();
        Assert.StartsWith("cv", name);
        Assert.EndsWith("7", name);
    }

    [Fact]
    public void StartGathersUntilMissingPageAndResetCountZeroes()
    {
        var session = this.Run();
        // The phone-less second lead is kept because IsSaveOnlyHasPhone is false by default.
        Assert.Equal(new[] { "+238 991 23 45", "", "238 952 11 00", "+238 977 40 40" }, session.Results.Select(l => l.Phone));
        Assert.Equal("Flat in Mindelo", session.Results[3].Title);
        Assert.Equal(new[] { 4, 1 }, new[] { session.JmlInsert, session.JmlIgnored });
        // The last URL processed is index3, the page that yields no targets and ends gathering.
        Assert.EndsWith("/index3.html", session.LastProcess);
        this.plugin.ResetCount();
        // Results stay at four after the reset, because only the counters are zeroed.
        Assert.Equal(new[] { 0, 0, 0, 4 }, new[] { session.JmlInsert, session.JmlUpdate, session.JmlIgnored, session.Results.Count });
    }

    [Fact]
    public void SaveOnlyHasPhoneAndTargetLimit()
    {
        this.plugin.FrmPlugin.Session.Cfg.IsSaveOnlyHasPhone = true;
        this.plugin.FrmPlugin.Session.TargetLimit = 2;
        var session = this.Run();
        // Lead 102 has no phone, so it is ignored, and the limit of 2 is reached after 103.
        Assert.Equal(new[] { "101", "103" }, session.Results.Select(l => l.Id));
        Assert.Equal(new[] { 2, 1 }, new[] { session.JmlInsert, session.JmlIgnored });
    }

    [Fact]
    public void StopEndsRunningGathering()
    {
        // Stop comes during the one-second wait before the first list page, so no URL is ever
        // logged.
        Assert.Empty(this.Run(1, true).Logs);
    }

    [Fact]
    public void OlxUserReadsProfile()
    {
        // Json.NET accepts single quotes. The missing "anonymous" field stays false, and the empty
        // image object still counts toward the length of 2.
        var json = "{'data':{'name':'Ana','phone':'+238 991','has_phone':true,'is_business':true,'images':[{'url':'a'},{}],'showroom_address':{'city':'Praia'}}}";
        var data = JsonConvert.DeserializeObject<OlxUser>(json).data;
        Assert.Equal(new object[] { "Ana", "+238 991", true, true, false, 2 }, new object[] { data.name, data.phone, data.has_phone, data.is_business, data.anonymous, data.images.Length });
    }
}
