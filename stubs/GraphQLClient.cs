// Stand-in for the GraphQL.Client 1.x package, which no registry here serves.
// Only the members BranoTix calls: the query and its variables go to the server as JSON over HTTP,
// and the answer's "data" object comes back as a JObject, so that dynamic reads such as Data.x.y.Value work.
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GraphQL.Common.Request;
using GraphQL.Common.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GraphQL.Common.Request
{
    public class GraphQLRequest
    {
        public string Query { get; set; }
        public object Variables { get; set; }
    }
}

namespace GraphQL.Common.Response
{
    public class GraphQLResponse
    {
        public dynamic Data { get; set; }
    }
}

namespace GraphQL.Client
{
    public class GraphQLClient
    {
        private readonly HttpClient httpClient = new HttpClient();
        private readonly string url;

        public GraphQLClient(string url)
        {
            this.url = url;
        }

        public HttpRequestHeaders DefaultRequestHeaders => httpClient.DefaultRequestHeaders;

        public async Task<GraphQLResponse> GetAsync(GraphQLRequest request)
        {
            var body = JsonConvert.SerializeObject(new { query = request.Query, variables = request.Variables });
            using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
            using (var answer = await httpClient.PostAsync(url, content).ConfigureAwait(false))
            {
                var json = JObject.Parse(await answer.Content.ReadAsStringAsync().ConfigureAwait(false));
                return new GraphQLResponse { Data = json["data"] as JObject };
            }
        }
    }
}
