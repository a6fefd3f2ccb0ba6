/*
 * Sends account requests: a user-existence check, registration and confirmation, sending a code,
 * setting the service city, login, forgotten and reset passwords, and the province and city lists.
 * Each method makes one request with its own HttpClient to a path appended to
 * GetUrl.BaseApiAddress. Posts serialize a model to JSON, unwrap a reply sent as an escaped JSON
 * string into a list of ResultsModel, keep that list in res and return null on a failed status.
 * The list GETs parse a JSON array, and the existence check returns the reply as text.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Belvotix.Mobile;
using Belvotix.Mobile.Models;

using static pubClass;

namespace Belvotix.Mobile.Services
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly. Its only state is
    /// the res field.
    /// </summary>
    class UserServices
    {
        /// <summary>
        /// Holds the last successful post result for this instance. A failed post returns null,
        /// not this earlier value.
        /// </summary>
        public List<ResultsModel> res;

        public async Task<string> GetUserExist(string unCode)
        {
            HttpClient httpClient = new HttpClient();
            // unCode goes into the path unescaped. GetStringAsync throws HttpRequestException on a
            // non-success status, so the method returns only on a 2xx reply.
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/User/Exist/" + unCode);
            // Removing every quote turns a JSON string reply such as "true" into true, but it also
            // drops any quote inside the value.
            return _data.Replace("\"", "");
        }

        public async Task<List<ResultsModel>> PostUserAsync(UserModel user)
        {
            var httpClient = new HttpClient();
            // The same UserModel type is posted to six endpoints in this class, and each endpoint
            // receives the whole object with every public property serialized.
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(user));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/MemberRegister/Set", httpContent);
            var results = "";
            // Any status outside 200-299 skips parsing without an exception, and null is
            // returned.
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // For the raw body "{\"k\":\"v\"}", removing the quotes gives {\k\:\v\}, turning
                // the backslashes into quotes gives {"k":"v"}, and the brackets give [{"k":"v"}].
                // A reply that is not an escaped JSON string loses its quotes and fails to parse.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostUserActiveAsync(UserModel user)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(user));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/ConfirmRegister/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // Confirmation posts the same UserModel type as registration, to a separate path.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostSendUltraCodeAsync(UserModel user)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(user));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/SendUltraCode/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // A success here replaces res, so the field no longer holds an earlier
                // registration or login reply.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostUserCityAsync(SetCityModel city)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(city));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/ServiceCity/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // Takes a SetCityModel instead of a UserModel, and the reply is handled the same
                // way.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostLoginUserAsync(UserModel user)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(user));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/Login/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // A successful login leaves its parsed reply in res, where it stays until the next
                // successful post on this instance.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostForgotUserAsync(UserModel user)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(user));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/ForgetPassword/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostResetUserAsync(UserModel user)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(user));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/ResetPassword/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // Reset and forgot post the same model type and differ only in the endpoint path.
                // A failed status returns null for both.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ProvinceModel>> GetProvinceListAsync()
        {
            HttpClient httpClient = new HttpClient();
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/ProvinceList/Get");
            // The province list is a plain JSON array, with no bracket wrapping.
            return JsonConvert.DeserializeObject<List<ProvinceModel>>(_data);
        }

        public async Task<List<CityModel>> GetCityListAsync(string ProvinceId)
        {
            HttpClient httpClient = new HttpClient();
            // ProvinceId is appended unescaped as the last segment: a value of 3 gives
            // .../CityList/Get/3.
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/CityList/Get/" + ProvinceId);
            return JsonConvert.DeserializeObject<List<CityModel>>(_data);
        }
    }
}
