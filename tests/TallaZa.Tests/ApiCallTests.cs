/*
 * Plays the game's server on a loopback HttpListener and makes real API calls against it. The
 * constructor picks a free port, starts the Serve thread and opens a minimal main scene whose
 * config points at that port. Each test then starts a call and steps EngineLoop until the game
 * reacts. Serve records every request's path and decoded form in received. It answers get_version
 * through the answer delegate that the test set beforehand, and every other API with an encrypted
 * success. The tests then decrypt the recorded fields with SE9Security and check the response, the
 * posting queue or the reboot service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using TallaZa.Data;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// One API call (get_version) made as the game makes it, through ParentAPI, to a listener on
    /// 127.0.0.1 that plays the server.
    /// </summary>
    [Collection("Boot")]
    public class ApiCallTests : IDisposable
    {
        /// <summary>
        /// What Serve sends back for one request: Status becomes the HTTP status (200 unless set)
        /// and Body is sent as UTF-8 text. Compressed only adds the X-Content-Encoding header, so
        /// the body must already be in the form that header announces, as Encrypted makes it.
        /// </summary>
        private class Reply
        {
            public int Status = 200;
            public string Body = "";
            public bool Compressed;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        /// <summary>
        /// Each test sets this before its call, and it is invoked on the Serve thread, only for
        /// get_version; a test that makes no get_version call may leave it null.
        /// </summary>
        private Func<string, Dictionary<string, string>, Reply> answer;
        /// <summary>
        /// Path name and decoded form of every request, in arrival order; Serve adds to it under a
        /// lock because it runs on its own thread.
        /// </summary>
        private readonly List<KeyValuePair<string, Dictionary<string, string>>> received = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public ApiCallTests()
        {
            // Binding a TcpListener to port 0 lets the system choose a free loopback port; the
            // probe is stopped again at once so that HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUrl = "http://127.0.0.1:" + port;
            // HttpListener only accepts prefixes that end in a slash. This one catches every path
            // on the port, so each API name arrives as a path such as /get_version.
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            // A background thread, so that a Serve loop blocked in GetContext does not keep the
            // test process alive.
            new Thread(Serve) { IsBackground = true }.Start();

            // Reset runs here and again in Dispose, so every test starts and ends with the engine
            // loop reset.
            EngineLoop.Reset();

            // The provider fixes its paths once per process; make sure the folder is there.
            SaveDataConnectionProvider.Close();
            Directory.CreateDirectory(Path.GetDirectoryName(SaveDataConnectionProvider.SAVE_DATA_PATH));
            OpenMainScene(baseUrl);
        }

        /// <summary>
        /// The main scene's objects the call path reads (the platform SDK bridge, the game manager with its config
        /// pointing at baseUrl, the reboot request service), then only the first steps of the start: the save data
        /// and the game context; no boot.
        /// </summary>
        internal static void OpenMainScene(string baseUrl)
        {
            new GameObject("HSPUnityPluginController").AddComponent<HSPUnityPluginController>();
            new GameObject("LSRebootRequestService").AddComponent<LSRebootRequestService>();
            var go = new GameObject("LSGameManager");
            // The object stays inactive while LSGameManager is added and its config and appVersion
            // are set, so both are in place by the time it is activated.
            go.SetActive(false);
            var gameManager = go.AddComponent<LSGameManager>();
            gameManager.config = new LSConfiguration { apiBaseUrl = baseUrl, logLevel = LogLevel.Debug };
            gameManager.appVersion = "1.0.0";
            go.SetActive(true);
            gameManager.enabled = false;
            SaveDataConnectionProvider.Open(true);
            LSSaveDataMigrator.Migrate();
            // The non-public method is looked up by its exact name; if it is renamed or its
            // binding flags change, GetMethod returns null and Invoke throws
            // NullReferenceException.
            typeof(LSGameManager).GetMethod("InstancePlayerGameInfomation", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(gameManager, null);
        }

        /// <summary>
        /// Closing the listener first makes the blocked GetContext in Serve throw, which ends that
        /// thread; the provider is closed last so that the next test's constructor opens it anew.
        /// </summary>
        public void Dispose()
        {
            listener.Close();
            EngineLoop.Reset();
            SaveDataConnectionProvider.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once the listener is closed, and the thread then returns.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // Every request must post a form of key=value pairs with distinct keys. A pair
                // with no '=' (an empty body included) throws at p[1], and a repeated key throws
                // in ToDictionary. Both sides are percent-decoded, so iv=a%2Bb gives iv → a+b.
                var form = body.Split('&').Select(p => p.Split('='))
                    .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
                // AbsolutePath without its slashes is the API name: /log_cash_payment gives
                // log_cash_payment.
                string api = context.Request.Url.AbsolutePath.Trim('/');
                lock (received) received.Add(new KeyValuePair<string, Dictionary<string, string>>(api, form));
                // Only get_version goes to the test's answer. Any other API, such as the posted
                // log_cash_payment, gets an uncompressed encrypted success built from its own
                // name: {"log_cash_payment":{"result":true,"data":{}}}.
                var reply = api == "get_version" ? answer(api, form) : Encrypted(api, "{\"" + api + "\":{\"result\":true,\"data\":{}}}", false);
                if (reply.Compressed)
                    context.Response.AddHeader("X-Content-Encoding", "ldg-zip");
                // The status is set before anything is written, because the response headers go
                // out with the first bytes written to OutputStream.
                context.Response.StatusCode = reply.Status;
                var bytes = Encoding.UTF8.GetBytes(reply.Body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>The server's answer: {method, iv, data} with data made by the client's own encoder.</summary>
        private static Reply Encrypted(string api, string json, bool compress)
        {
            // A fresh IV for every reply; the same IV goes both to the encoder and into the
            // envelope's iv field, so the client can decrypt data with it.
            string iv = SE9Security.GetNewIV();
            var buffer = new MemoryStream();
            // UTF8Encoding(false) writes no byte-order mark, so the string read back from the
            // buffer is only the encoder's text and does not begin with U+FEFF.
            var writer = new StreamWriter(buffer, new UTF8Encoding(false));
            APIUtil.WriteEncryptedDataTo(writer, json, iv, compress);
            // StreamWriter keeps text in its own buffer; without Flush the MemoryStream could
            // still be empty or short when it is read.
            writer.Flush();
            string data = Encoding.UTF8.GetString(buffer.ToArray());
            // The envelope itself is plain JSON: method names the API, iv carries the vector, and
            // data carries the encrypted payload (compressed too when compress is set) as text.
            return new Reply
            {
                Body = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "method", api }, { "iv", iv }, { "data", data } }),
                Compressed = compress
            };
        }

        /// <summary>
        /// Starts get_version through its singleton, then steps the engine every 2 ms until the
        /// callback has stored a response, for at most 20 seconds. The fetch runs on a background
        /// task; the steps supply the frames in which the game checks it. If no response arrives in
        /// time, Assert.NotNull fails the test.
        /// </summary>
        private LSAPIResponse CallGetVersion()
        {
            LSAPIResponse response = null;
            APISingletonModel<GetVersionAPI>.Instance.Call(resp => response = resp);
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (response == null && DateTime.UtcNow < deadline)
            {
                EngineLoop.Step();
                Thread.Sleep(2);
            }
            Assert.NotNull(response);
            return response;
        }

        [Fact]
        public void RequestIsDecodedByTheServerAndTheEncryptedReplyBecomesTheResult()
        {
            // The reply is encrypted and compressed and its data carries app_version 2.3.4, so the
            // final assertion only passes if the client both decrypts and decompresses it.
            answer = (api, form) => Encrypted(api,
                "{\"get_version\":{\"result\":true,\"data\":{\"app_version\":\"2.3.4\",\"last_updated_datetime\":\"20160102030405\"}}}", true);

            var response = CallGetVersion();

            // Single also asserts that the game sent get_version exactly once.
            var request = received.Single(r => r.Key == "get_version").Value;
            string iv = request["iv"];
            // All encrypted fields of the request use the one iv it carries; data holds only the
            // method name with a null argument.
            Assert.Equal("{\"get_version\":null}", SE9Security.Decrypt(request["data"], iv));
            string did = SE9Security.Decrypt(request["did"], iv);
            // The device id must be 36 hex digits or dashes, then 14 digits, then 4 lowercase
            // letters or digits, joined by dashes.
            Assert.Matches("^[0-9a-f-]{36}-[0-9]{14}-[0-9a-z]{4}$", did);
            // The token is the hash of the salt prefix, the decrypted did and the plain datetime
            // field joined by colons; app_version is the appVersion set in OpenMainScene.
            Assert.Equal(SE9Security.GetHash("YOUR_TOKEN_SALT:" + did + ":" + request["datetime"]), request["token"]);
            Assert.Equal("1.0.0", request["app_version"]);
            Assert.Equal("2", request["device_type"]);

            // ErrorMessage is passed as the assertion message, so a failure shows why the call
            // failed.
            Assert.True(response.IsSucceeded, response.ErrorMessage);
            Assert.Equal(200, response.HttpStatus);
            Assert.Equal("2.3.4", response.GetValue<string>("get_version", "data", "app_version"));
        }

        [Fact]
        public void Http500FailsTheCallWithTheStatus()
        {
            // A plain, unencrypted body with status 500 exercises the HTTP-failure path rather
            // than the API-error path.
            answer = (api, form) => new Reply { Status = 500, Body = "internal error" };

            var response = CallGetVersion();

            Assert.False(response.IsSucceeded);
            Assert.False(response.IsFailedByAPIError);
            Assert.Equal(500, response.HttpStatus);
            Assert.Contains("500", response.ErrorMessage);
            // An HTTP failure alone must not request a reboot, unlike error code 700 below.
            Assert.False(LSRebootRequestService.IsRebootRequested);
        }

        [Fact]
        public void AQueuedCashPaymentLogIsPostedOnTheNextCycleAndLeavesTheQueue()
        {
            // The player is created only when the context has none, so a context that already
            // holds one is left unchanged.
            if (LSGameManager.GameContext.Player == null)
                LSGameManager.GameContext.Players.Create(new PlayerRegistrationData { playerID = "7", installKey = "key" });
            var looper = LSAPIPostLooper.Instance;
            // Cleared first so that the Single check below counts only the log added here.
            looper.PostingQueueObject.Clear();

            LogCashPaymentAPI.Instance.AddMarbleLog(1, 1, 100, PaymentPlaceCode.NONE);
            Assert.Single(looper.PostingQueueObject);

            var deadline = DateTime.UtcNow.AddSeconds(20);
            // Steps the engine until the looper has posted the log and taken it off the queue, for
            // at most 20 seconds.
            while (looper.PostingQueueObject.Count > 0 && DateTime.UtcNow < deadline)
            {
                EngineLoop.Step();
                Thread.Sleep(2);
            }
            Assert.Empty(looper.PostingQueueObject);
            // The server must have seen exactly one log_cash_payment, and its decrypted data must
            // carry the 100 given to AddMarbleLog as amount.
            var request = received.Single(r => r.Key == "log_cash_payment").Value;
            Assert.Contains("\"amount\":100", SE9Security.Decrypt(request["data"], request["iv"]));
        }

        [Fact]
        public void ErrorCode700RequestsAMaintenanceReboot()
        {
            // A status-200 body with an error object and no encryption makes an API error rather
            // than an HTTP failure. Code 700 is expected to switch the reboot service to
            // Maintenance.
            answer = (api, form) => new Reply
            {
                Body = "{\"method\":\"get_version\",\"error\":{\"code\":700,\"message\":\"under maintenance\"}}"
            };

            var response = CallGetVersion();

            Assert.True(response.IsFailedByAPIError);
            // 700L: the code is compared as a long.
            Assert.Equal(700L, response.ApiErrorCode);
            Assert.Equal("under maintenance", response.ErrorMessage);
            Assert.Equal(LSRebootRequestService.RequestType.Maintenance, LSRebootRequestService.CurrentRequestType);
        }
    }
}
