/*
 * Sends requests for categories, products, the cart, delivery, zones, payment, favourite
 * addresses, order and transaction logs, notifications, profile, credit and order rating. Each
 * call is one HTTP round trip to a path appended to GetUrl.BaseApiAddress, and Newtonsoft.Json
 * turns the reply into a list of a model type. GET calls come in two shapes: some replies are
 * already a JSON array, and others are a single object that is wrapped in brackets to make a
 * one-item list. POST calls serialize a model as the body, unwrap a reply that arrives as an
 * escaped JSON string, and store the parsed list in the shared res field before returning it.
 * Every method builds its own HttpClient, and no method needs another to have run first.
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
    /// Each method sends one request to a path under GetUrl.BaseApiAddress and turns the JSON reply
    /// into a list. GET methods use GetStringAsync, which throws HttpRequestException on a
    /// non-success status. POST methods check the status and return null instead of throwing.
    /// </summary>
    public class RendatiaServices
    {
        /// <summary>
        /// Every POST method on this instance writes this field. Each successful post replaces it
        /// with its own parsed reply, so after a call it holds the reply of whichever post last
        /// succeeded, from whatever endpoint.
        /// </summary>
        public List<ResultsModel> res;

        /// <summary>
        /// Parses the reply directly as a JSON array. A reply that is a single object fails
        /// deserialization with a JsonSerializationException and never becomes a list.
        /// </summary>
        public async Task<List<CategoryModel>> GetCategoryAsync()
        {
            // No BaseAddress is set on the client, so the full URL is built by string
            // concatenation. Because "api/..." is appended directly, GetUrl.BaseApiAddress needs
            // to end with a slash.
            HttpClient httpClient = new HttpClient();
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/CategoryList/Get");
            return JsonConvert.DeserializeObject<List<CategoryModel>>(_data);
        }

        public async Task<List<ProductModel>> GetProductsAsync(string catId)
        {
            HttpClient httpClient = new HttpClient();
            // catId is appended without escaping, so it must already be a valid path segment. A
            // value of 5 gives ...api/ProductList/Get/5, while a value that contains / adds extra
            // segments.
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/ProductList/Get/" + catId);
            return JsonConvert.DeserializeObject<List<ProductModel>>(_data);
        }

        public async Task<List<ProductServicesModel>> GetProductServicesAsync(string prdId)
        {
            HttpClient httpClient = new HttpClient();
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/ProductServices/Get/" + prdId);
            return JsonConvert.DeserializeObject<List<ProductServicesModel>>(_data);
        }

        public async Task<List<ResultsModel>> PostAddToCardAsync(AddToCardModel card)
        {
            var httpClient = new HttpClient();
            // SerializeObject uses the Newtonsoft defaults: every public property of card is
            // written under its declared name, and null properties are written as null.
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(card));
            // StringContent starts out labelled text/plain with a UTF-8 charset. Replacing the
            // header relabels the body as application/json with no charset parameter, and the
            // bytes stay UTF-8.
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            // PostAsync throws only on transport failure or cancellation. An HTTP error status
            // comes back as a normal response and is handled by the status check below.
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/AddToCart/Set", httpContent);
            var results = "";
            // On a non-success status nothing is parsed, res is left as is and the caller gets
            // null, not what an earlier call on this instance stored.
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // The body must be a JSON string whose content is an object with escaped quotes.
                // For the raw body "{\"k\":1}", removing every quote gives {\k\:1}, turning each
                // backslash into a quote gives {"k":1}, and the brackets give [{"k":1}], a
                // one-item list. The order matters: swapping the two Replace calls would first
                // create quotes and then delete them. Any quote or backslash inside a value is
                // rewritten in the same way.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            // The status is read again here instead of being kept in a variable, and the ternary
            // yields res only on the success path, where res was just assigned. An empty success
            // body becomes "[]" and returns an empty, non-null list, so null means only a failed
            // status.
            return response.IsSuccessStatusCode ? res : null;
        }

        /// <summary>
        /// Wrapping the reply in brackets means it must be a single JSON object: a body {...}
        /// becomes [{...}], a list of one. An empty body becomes [] and yields an empty list. A
        /// body that is already an array nests into [[...]] and fails to deserialize.
        /// </summary>
        public async Task<List<ViewCartModel>> GetViewCartAsync(string memId)
        {
            HttpClient httpClient = new HttpClient();
            string _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/ViewCart/Get/" + memId);
            return JsonConvert.DeserializeObject<List<ViewCartModel>>("[" + _data + "]");
        }

        public async Task<List<ReviewOrderModel>> GetReviewOrderAsync(string memId)
        {
            HttpClient httpClient = new HttpClient();
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/ReviewOrder/Get/" + memId);
            // Unlike the cart view, this reply is parsed as it comes, so the ReviewOrder endpoint
            // has to return a JSON array.
            return JsonConvert.DeserializeObject<List<ReviewOrderModel>>(_data);
        }

        public async Task<List<ResultsModel>> PostUpdateCartAsync(UpdateCartModel editcart)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(editcart));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/UpdateCartItem/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // A successful update assigns a new list to res. A list returned earlier by
                // PostAddToCardAsync is a separate object and is not changed.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<AddressModel>> GetAddressAsync(string memId)
        {
            HttpClient httpClient = new HttpClient();
            // memId goes into the path unescaped, and the address list must arrive as a JSON
            // array.
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/AddressList/Get/" + memId);
            return JsonConvert.DeserializeObject<List<AddressModel>>(_data);
        }

        public async Task<List<SourceDeliveryModel>> GetSourceDeliveryAsync()
        {
            HttpClient httpClient = new HttpClient();
            // Takes no argument, and the whole list comes back as one array.
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/SourceDelivery/Get");
            return JsonConvert.DeserializeObject<List<SourceDeliveryModel>>(_data);
        }

        public async Task<List<DestinationDeliveryModel>> GetDestinationDeliveryAsync(string dat)
        {
            HttpClient httpClient = new HttpClient();
            // dat is appended as a single path segment without escaping, so it must not contain /
            // or ? characters.
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/DestinationDelivery/Get/" + dat);
            return JsonConvert.DeserializeObject<List<DestinationDeliveryModel>>(_data);
        }

        public async Task<List<ViewZonesModel>> GetViewZonesAsync(string cityId)
        {
            HttpClient httpClient = new HttpClient();
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/ViewZones/Get/" + cityId);
            return JsonConvert.DeserializeObject<List<ViewZonesModel>>(_data);
        }

        public async Task<List<ViewPayTypesModel>> GetViewPayTypesAsync(string memId)
        {
            HttpClient httpClient = new HttpClient();
            string _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/ViewPayTypes/Get/" + memId);
            // Bracket-wrapped like GetViewCartAsync: the endpoint returns one object, which
            // becomes a one-item list.
            return JsonConvert.DeserializeObject<List<ViewPayTypesModel>>("[" + _data + "]");
        }

        public async Task<List<SubmitDiscountModel>> GetSubmitDiscountAsync(string code, string memId)
        {
            HttpClient httpClient = new HttpClient();
            // The discount code is escaped, so spaces or slashes in it stay in its path segment.
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/SubmitDiscount/Get/" + System.Uri.EscapeDataString(code) + "/" + memId);
            return JsonConvert.DeserializeObject<List<SubmitDiscountModel>>(_data);
        }

        /// <summary>
        /// Posts the cash payment. The reply is unwrapped like the other Set calls, and a failure
        /// returns null.
        /// </summary>
        public async Task<List<ResultsModel>> PostPayCachAsync(PayCachModel payCash)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(payCash));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            // A transport failure throws out of PostAsync before any status check, so the caller
            // gets an exception instead of null.
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/PayCash/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostPayCreditAsync(PayCreditModel payCredit)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(payCredit));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            // Works like PostPayCachAsync apart from the model type and the PayCredit path, and a
            // failed status returns null in the same way.
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/PayCredit/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostSaveFavAddressAsync(FavAddressModel FavAddress)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(FavAddress));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/SaveFavAddress/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostDeleteFavAddressAsync(FavAddressModel FavAddress)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(FavAddress));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            // Save and delete both send a FavAddressModel, so the endpoint path is the only thing
            // that tells the two requests apart.
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/DeleteFavAddress/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<OrdersLogModel>> GetOrdersLogAsync(string memId, string startPage)
        {
            HttpClient httpClient = new HttpClient();
            // memId and startPage form two path segments: memId 12 and startPage 0 give
            // .../OrdersLog/Get/12/0. The reply is bracket-wrapped, so each page must be one JSON
            // object, and the list holds that single object.
            string _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/OrdersLog/Get/" + memId + "/" + startPage);
            return JsonConvert.DeserializeObject<List<OrdersLogModel>>("[" + _data + "]");
        }

        public async Task<List<OrderDetailModel>> GetOrderDetailAsync(string orderId)
        {
            HttpClient httpClient = new HttpClient();
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/OrderDetail/Get/" + orderId);
            // orderId picks one order, but the reply is still parsed as a JSON array.
            return JsonConvert.DeserializeObject<List<OrderDetailModel>>(_data);
        }

        public async Task<List<TransactionsLogModel>> GetTransactionsLogAsync(string memId, string startPage)
        {
            HttpClient httpClient = new HttpClient();
            string _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/TransactionsLog/Get/" + memId + "/" + startPage);
            // Uses the same page-number path and bracket wrapping as GetOrdersLogAsync.
            return JsonConvert.DeserializeObject<List<TransactionsLogModel>>("[" + _data + "]");
        }

        public async Task<List<CheckNotificationModel>> GetCheckNotificationAsync(string memId)
        {
            HttpClient httpClient = new HttpClient();
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/CheckNotification/Get/" + memId);
            return JsonConvert.DeserializeObject<List<CheckNotificationModel>>(_data);
        }

        public async Task<List<NotificationModel>> GetNotificationsAsync(string memId, string startPage)
        {
            HttpClient httpClient = new HttpClient();
            // The path segment is NotificationsByMemId, not the method name. The call is paged and
            // bracket-wrapped like the two log calls.
            string _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/NotificationsByMemId/Get/" + memId + "/" + startPage);
            return JsonConvert.DeserializeObject<List<NotificationModel>>("[" + _data + "]");
        }

        public async Task<List<ResultsModel>> PostNotifyReadAsync(NotifyReadModel NotifyRead)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(NotifyRead));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/NotifyRead/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // Marking a notification read returns its result through the same escaped-string
                // reply and unwrapping as the other posts, and it also replaces res.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ProfileModel>> GetProfileAsync(string memId)
        {
            HttpClient httpClient = new HttpClient();
            string _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/Profile/Get/" + memId);
            // The profile comes back as one object and becomes a one-item list, or an empty list
            // when the body is empty.
            return JsonConvert.DeserializeObject<List<ProfileModel>>("[" + _data + "]");
        }

        public async Task<List<ResultsModel>> PostUpdateProfileAsync(ProfileModel Profile)
        {
            var httpClient = new HttpClient();
            // Posts the same ProfileModel type that GetProfileAsync returns, so a model read from
            // that call can be edited and sent back.
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(Profile));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/UpdateProfile/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<ResultsModel>> PostUpdatePasswordAsync(PasswordModel pw)
        {
            var httpClient = new HttpClient();
            // Serialized like the other posts, with every property of pw in the JSON body.
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(pw));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/UpdatePassword/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<CreditModel>> GetCreditAsync(string memId)
        {
            HttpClient httpClient = new HttpClient();
            string _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/Credit/Get/" + memId);
            // A single object wrapped in brackets, as with the profile.
            return JsonConvert.DeserializeObject<List<CreditModel>>("[" + _data + "]");
        }

        public async Task<List<ResultsModel>> PostChangeProfilePhotoAsync(ProfilePhotoModel photo)
        {
            var httpClient = new HttpClient();
            // The photo travels inside the JSON body, not as multipart form data, so whatever
            // ProfilePhotoModel holds is serialized as a property value.
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(photo));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/ChangeProfilePhoto/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

        public async Task<List<MessageModel>> GetMessageAsync(string orderId)
        {
            HttpClient httpClient = new HttpClient();
            // This path has no Get segment: orderId follows api/OrderSubmited/ directly, and the
            // reply must be an array.
            var _data = await httpClient.GetStringAsync(GetUrl.BaseApiAddress + "api/OrderSubmited/" + orderId);
            return JsonConvert.DeserializeObject<List<MessageModel>>(_data);
        }

        public async Task<List<ResultsModel>> PostOrderRateAsync(OrderRateModel rate)
        {
            var httpClient = new HttpClient();
            HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(rate));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpResponseMessage response = await httpClient.PostAsync(GetUrl.BaseApiAddress + "api/SubmitOrderRate/Set", httpContent);
            var results = "";
            if (response.IsSuccessStatusCode)
            {
                results = await response.Content.ReadAsStringAsync();
                // A successful rating also writes res, so the field then holds this reply.
                res = JsonConvert.DeserializeObject<List<ResultsModel>>("[" + results.Replace("\"", "").Replace("\\", "\"") + "]");
            }
            return response.IsSuccessStatusCode ? res : null;
        }

    }
}
