// Замена пакета FirebaseDatabase.net, которого нет в доступном реестре NuGet.
// Только то, что вызывает GetLatestVersionFromFirebaseAsync: чтение значения
// через REST-интерфейс Realtime Database (GET <адрес>/<путь>.json).
using Firebase.Database.Query;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseClient
    {
        private readonly string baseUrl;

        public FirebaseClient(string baseUrl)
        {
            this.baseUrl = baseUrl.TrimEnd('/');
        }

        public ChildQuery Child(string resourceName)
        {
            return new ChildQuery(baseUrl + "/" + resourceName);
        }
    }
}

namespace Firebase.Database.Query
{
    public class ChildQuery
    {
        private readonly string url;

        internal ChildQuery(string url)
        {
            this.url = url;
        }

        public ChildQuery Child(string resourceName)
        {
            return new ChildQuery(url + "/" + resourceName);
        }

        // Читает значение узла и разбирает его JSON; ошибка HTTP выбрасывает исключение
        public async Task<T> OnceSingleAsync<T>()
        {
            using (HttpClient client = new HttpClient())
            {
                var response = await client.GetAsync(url + ".json");
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
