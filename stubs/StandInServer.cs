// Stand-in for the game's ad and ranking server, written for this project's callers only: a small HttpListener on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public sealed class StandInServer : IDisposable
{
    readonly HttpListener m_Listener;
    readonly Thread m_Thread;
    readonly object m_Lock = new object();
    readonly List<(string Title, string Url, int Width, int Height)> m_Ads = new List<(string, string, int, int)>();
    readonly List<(string Name, int Score, int TrackRecord, DateTime When, long Seq)> m_Posts = new List<(string, int, int, DateTime, long)>();
    long m_Seq;

    /// <summary>"http://127.0.0.1:port/", with the trailing slash.</summary>
    public string Url { get; }
    /// <summary>Method, path and query of each request, e.g. "GET /ads/intchk?app=x" (lock it to read while requests run).</summary>
    public readonly List<string> Requests = new List<string>();
    /// <summary>The /ads/intchk status; null answers an object without one.</summary>
    public volatile string InterstitialStatus = "DISABLE";
    /// <summary>When true, /ads/recommendations answers 500 with an empty body.</summary>
    public volatile bool AdsFail;

    public StandInServer()
    {
        for (int attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try { listener.Start(); }
            catch (HttpListenerException) when (attempt < 10) { listener.Close(); continue; }
            m_Listener = listener;
            Url = "http://127.0.0.1:" + port + "/";
            break;
        }
        m_Thread = new Thread(Serve) { IsBackground = true, Name = "StandInServer" };
        m_Thread.Start();
    }

    public void Dispose()
    {
        try { m_Listener.Stop(); m_Listener.Close(); } catch (ObjectDisposedException) { }
        m_Thread.Join(2000);
    }

    /// <summary>An ad for /ads/recommendations; its icon is Url + "icons/index.png", a blank PNG of that size,
    /// or the bytes "not an image" when iconWidth is 0.</summary>
    public void AddAd(string title, string url, int iconWidth, int iconHeight)
    {
        lock (m_Lock) { m_Ads.Add((title, url, iconWidth, iconHeight)); }
    }

    /// <summary>Stores a ranking post as /ranking/send does, at the given time.</summary>
    public void Post(string name, int score, int trackRecord, DateTime when)
    {
        lock (m_Lock) { m_Posts.Add((name, score, trackRecord, when.ToUniversalTime(), m_Seq++)); }
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = m_Listener.GetContext(); }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
            try { Handle(ctx); }
            catch (Exception e) { try { Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { } }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        lock (Requests) { Requests.Add(req.HttpMethod + " " + req.RawUrl); }
        string path = req.Url.AbsolutePath;
        var query = HttpUtility.ParseQueryString(req.Url.Query);
        bool get = req.HttpMethod == "GET";
        if (get && path == "/ads/intchk") { Json(ctx, 200, InterstitialStatus == null ? new { } : (object)new { status = InterstitialStatus }); }
        else if (get && path == "/ads/recommendations")
        {
            if (AdsFail) { Send(ctx, 500, "text/plain", new byte[0]); return; }
            lock (m_Lock) { Json(ctx, 200, new { ads = m_Ads.Select((a, i) => new { title = a.Title, url = a.Url, icon = Url + "icons/" + i + ".png" }).ToList() }); }
        }
        else if (get && path.StartsWith("/icons/") && path.EndsWith(".png") && int.TryParse(path.Substring(7, path.Length - 11), out int index))
        {
            (string, string, int Width, int Height) ad;
            lock (m_Lock)
            {
                if (index < 0 || index >= m_Ads.Count) { Send(ctx, 404, "text/plain", new byte[0]); return; }
                ad = m_Ads[index];
            }
            if (ad.Width == 0) { Send(ctx, 200, "text/plain", Encoding.ASCII.GetBytes("not an image")); }
            else { Send(ctx, 200, "image/png", BlankPng(ad.Width, ad.Height)); }
        }
        else if (req.HttpMethod == "POST" && path == "/ranking/send")
        {
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) { body = reader.ReadToEnd(); }
            var form = HttpUtility.ParseQueryString(body);
            string name = form["name"];
            if (string.IsNullOrEmpty(name) || !int.TryParse(form["score"], out int score)) { Json(ctx, 400, new { result = "error" }); return; }
            int.TryParse(form["track_record"], out int trackRecord);
            Post(name, score, trackRecord, DateTime.UtcNow);
            Json(ctx, 200, new { result = "ok" });
        }
        else if (get && path == "/ranking/get") { Json(ctx, 200, Ranking(query["name"] ?? "")); }
        else { Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found")); }
    }

    /// <summary>Each name with its best score (the earliest post that reached it), best first, ties by the earlier post.</summary>
    static List<(string Name, int Score, int TrackRecord, DateTime When, long Seq)> Rank(IEnumerable<(string Name, int Score, int TrackRecord, DateTime When, long Seq)> posts)
    {
        return posts.GroupBy(p => p.Name).Select(g => g.OrderByDescending(p => p.Score).ThenBy(p => p.When).ThenBy(p => p.Seq).First())
            .OrderByDescending(p => p.Score).ThenBy(p => p.When).ThenBy(p => p.Seq).ToList();
    }

    static List<object> Entries(List<(string Name, int Score, int TrackRecord, DateTime When, long Seq)> ranking, int from, int count)
    {
        var list = new List<object>();
        for (int i = Math.Max(0, from); i < Math.Min(ranking.Count, from + count); i++)
        {
            var p = ranking[i];
            list.Add(Entry(1 + ranking.Count(q => q.Score > p.Score), p.Name, p.Score, p.TrackRecord));
        }
        return list;
    }

    static object Entry(int rank, string name, int score, int trackRecord)
    {
        return new { rank, name, score = score.ToString(), track_record = trackRecord.ToString() };
    }

    object Ranking(string name)
    {
        lock (m_Lock)
        {
            var all = Rank(m_Posts);
            var weekAgo = DateTime.UtcNow.AddDays(-7);
            var weekly = Rank(m_Posts.Where(p => p.When >= weekAgo));
            int mine = all.FindIndex(p => p.Name == name);
            return new
            {
                my = mine < 0 ? Entry(0, name, 0, 0) : Entries(all, mine, 1)[0],
                weekly = Entries(weekly, 0, 100),
                top100 = Entries(all, 0, 100),
                around = mine < 0 ? new List<object>() : Entries(all, mine - 5, 11),
                total = all.Count,
            };
        }
    }

    static void Json(HttpListenerContext ctx, int status, object value)
    {
        Send(ctx, status, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(value));
    }

    static void Send(HttpListenerContext ctx, int status, string contentType, byte[] body)
    {
        var res = ctx.Response;
        res.StatusCode = status;
        res.ContentType = contentType;
        res.ContentLength64 = body.Length;
        res.OutputStream.Write(body, 0, body.Length);
        res.Close();
    }

    /// <summary>A valid minimal PNG: 8-bit RGBA, all pixels zero (transparent).</summary>
    static byte[] BlankPng(int width, int height)
    {
        var raw = new byte[(long)height * (1 + width * 4)];
        byte[] idat;
        using (var ms = new MemoryStream())
        {
            using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) { z.Write(raw, 0, raw.Length); }
            idat = ms.ToArray();
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
        var ihdr = new byte[13];
        BigEndian(ihdr, 0, (uint)width); BigEndian(ihdr, 4, (uint)height);
        ihdr[8] = 8; ihdr[9] = 6; // bit depth 8, colour type RGBA; compression, filter, interlace 0
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", idat);
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var head = new byte[8];
        BigEndian(head, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        s.Write(head, 0, 8);
        s.Write(data, 0, data.Length);
        uint crc = 0xFFFFFFFF;
        crc = Crc(crc, head, 4, 4);
        crc = Crc(crc, data, 0, data.Length);
        var tail = new byte[4];
        BigEndian(tail, 0, crc ^ 0xFFFFFFFF);
        s.Write(tail, 0, 4);
    }

    static uint Crc(uint crc, byte[] data, int offset, int count)
    {
        for (int i = offset; i < offset + count; i++)
        {
            crc ^= data[i];
            for (int k = 0; k < 8; k++) { crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
        }
        return crc;
    }

    static void BigEndian(byte[] b, int at, uint v)
    {
        b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
    }
}
