using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SignAPI;
using Xunit;

// One class, so that the tests using the ports run one at a time.
public class FacebookTests
{
    private const string WebHost = "http://localhost:8563";
    /// <summary>
    /// Redirects are not followed, so the dialog's Location header, which holds the sign code, can
    /// be read.
    /// </summary>
    private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

    static FacebookTests()
    {
        new Thread(() => FacebookGraph.Program.Main(new[] { "8563", "Ann" })) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("UNITY_WEB_HOST", WebHost);
    }

    private static async Task<HttpResponseMessage> GetWhenListening(string url)
    {
        // While the server starts, up to 50 failed connections are retried 100 ms apart, about
        // five seconds in all; the 51st failure is thrown.
        for (int i = 0; ; i++)
        {
            try
            {
                return await client.GetAsync(url);
            }
            catch (HttpRequestException) when (i < 50)
            {
                await Task.Delay(100);
            }
        }
    }

    private static async Task<(Facebook.UserResponseData, Facebook.Error)> GetUserData(string signCode)
    {
        TaskCompletionSource<(Facebook.UserResponseData, Facebook.Error)> result = new();
        Facebook.GetUserData(signCode, (userResponseData, error) => result.SetResult((userResponseData, error)));
        // Throws a TimeoutException if the callback has not run within ten seconds.
        return await result.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task GetSignCodeGivesTheCodeTheBrowserBrought()
    {
        TaskCompletionSource<string> signCode = new();
        Facebook.GetSignCode(code => signCode.SetResult(code));

        HttpResponseMessage page = await GetWhenListening("http://localhost:8561/?code=code-from-browser");

        Assert.Contains("You signed in with Facebook", await page.Content.ReadAsStringAsync());
        Assert.Equal("code-from-browser", await signCode.Task.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public async Task GetUserDataGivesThePlayerOfADialogCode()
    {
        HttpResponseMessage dialog = await GetWhenListening(WebHost + "/v14.0/dialog/oauth?redirect_uri=http://localhost:8561/");
        string signCode = dialog.Headers.Location.Query.Substring("?code=".Length);

        (Facebook.UserResponseData userResponseData, Facebook.Error error) = await GetUserData(signCode);

        Assert.Equal(Facebook.Error.None, error);
        Assert.Equal("Ann", userResponseData.first_name);
        Assert.Equal(FacebookGraph.Program.UserId, userResponseData.id);
    }

    [Fact]
    public async Task GetUserDataIsANetworkErrorWhenTheCodeIsNeverMadeOrNoServerAnswers()
    {
        await GetWhenListening(WebHost + "/");

        (_, Facebook.Error error) = await GetUserData("never-made");

        Assert.Equal(Facebook.Error.NetworkError, error);

        // Points requests at port 1, where the test expects no server, so the connection fails;
        // the finally restores the host for the other tests.
        Environment.SetEnvironmentVariable("UNITY_WEB_HOST", "http://localhost:1");
        try
        {
            (_, error) = await GetUserData("any");
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_WEB_HOST", WebHost);
        }

        Assert.Equal(Facebook.Error.NetworkError, error);
    }
}
