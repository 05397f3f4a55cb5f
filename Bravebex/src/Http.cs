using System;
using System.Net.Http;
using System.Text;
using System.Threading;

/// <summary>
/// Http请求
/// One GET or POST at a time. The result and each state change are reported to the HttpStateCB
/// from the request's thread; the caller polls the state (GHNetwork.Update) and then reads
/// getHttpData.
/// </summary>
public class Http
{
    public enum HttpState
    {
        E_HTTP_STATE_NONE,
        E_HTTP_STATE_CONNECTING,
        E_HTTP_STATE_DOWNLOAD_FINISHED,
        E_HTTP_STATE_FAILED,
    }

    public interface HttpStateCB
    {
        void httpStateNotify(HttpState state);
    }

    private static readonly HttpClient client = new HttpClient();

    private CancellationTokenSource cancel;
    private byte[] httpData;

    public void httpRequest(string url, HttpStateCB cb)
    {
        request(url, null, cb);
    }

    public void httpPostRequest(string url, HttpStateCB cb, string postData)
    {
        request(url, postData, cb);
    }

    public byte[] getHttpData()
    {
        return httpData;
    }

    public void Stop()
    {
        if (cancel != null)
        {
            cancel.Cancel();
        }
    }

    private async void request(string url, string postData, HttpStateCB cb)
    {
        cancel = new CancellationTokenSource();
        cb.httpStateNotify(HttpState.E_HTTP_STATE_CONNECTING);
        try
        {
            HttpResponseMessage rsp = postData == null
                ? await client.GetAsync(url, cancel.Token)
                : await client.PostAsync(url, new StringContent(postData, Encoding.UTF8), cancel.Token);
            rsp.EnsureSuccessStatusCode();
            httpData = await rsp.Content.ReadAsByteArrayAsync();
            cb.httpStateNotify(HttpState.E_HTTP_STATE_DOWNLOAD_FINISHED);
        }
        catch (Exception ex)
        {
            Debuger.LogWarning("http " + url + ": " + ex.Message);
            cb.httpStateNotify(HttpState.E_HTTP_STATE_FAILED);
        }
    }
}
