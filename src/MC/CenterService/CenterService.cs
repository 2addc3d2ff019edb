using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace MC.CenterService
{
    /// <summary>
    /// The account center service: the list of game servers.
    /// </summary>
    public class CenterService
    {
        public static CenterService Instance { get; } = new CenterService();

        HttpClient client;
        string url;

        public ServerListResponse ServerList { get; private set; }

        /// <summary>
        /// The record that SetCurrentServerWithID chose.
        /// </summary>
        public ServerList CurrentServer { get; private set; }

        public void Initialize(int gameId, string environment, string url)
        {
            this.url = url;
            // A new client takes the process's proxy setting (http_proxy) as it stands now.
            client = new HttpClient();
        }

        /// <summary>
        /// GETs the server list from the URL that Initialize gave and calls back from the HTTP
        /// thread with the status code.
        /// </summary>
        public async void RequestServerList(Action<HttpStatusCode> callback)
        {
            HttpStatusCode code;
            try
            {
                HttpResponseMessage response = await client.GetAsync(url);
                code = response.StatusCode;
                if (code == HttpStatusCode.OK)
                {
                    ServerList = JsonConvert.DeserializeObject<ServerListResponse>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (HttpRequestException)
            {
                // No answer at all (nothing listens): reported as a non-OK code like any failure.
                code = HttpStatusCode.ServiceUnavailable;
            }
            callback(code);
        }

        public void SetCurrentServerWithID(int id)
        {
            CurrentServer = ServerList.data.records.Find(c => c.id == id);
        }
    }

    public class ServerListResponse
    {
        public bool status;
        public ServerListData data;
    }

    public class ServerListData
    {
        public List<ServerList> records;
    }

    public class ServerList
    {
        public int id;
        public string name;
        public int runtime_state;
    }
}
