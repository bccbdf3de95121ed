using Newtonsoft.Json;
using RestSharp;
using ShoperSharp.Entities;
using ShoperSharp.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ShoperSharp
{
    /// <summary>
    /// Ojekty wyjątków zwracanych przez klasy biblioteki
    /// </summary>
    public static class ShoperExceptions
    {
        /// <summary>
        /// Exception zwracany przy nie zalogowaniu (Executor.Loged == false) przy wykonaniu operacji na WebApi
        /// </summary>
        public static Exception NotLogged = new Exception("Niezalogowano do API sklepu");
        /// <summary>
        /// Exception zwracany przy próbie aktualizacji bez wymaganego pola "Id"
        /// </summary>
        public static Exception NoIdForUpdate = new Exception("Obiekt nie posiada ID wymaganego do aktualizacji");
        /// <summary>
        /// Exception zwracany przy próbie usunięcia obiektu bez pola "Id"
        /// </summary>
        public static Exception NoIdForDelete = new Exception("Aby usunąć obiekt należy pod jego ID większe od 0");
        /// <summary>
        /// ID do pobrania obiektu musi być większe od 0
        /// </summary>
        public static Exception NoIdForGet = new Exception("ID do pobrania obiektu musi być większe od 0");
    }
    /// <summary>
    /// Klasa odowiedzialna za komunikację z WebApi sklapu poprzez endpoint
    /// https://reference.shoper.pl/pl/webapi/api-reference.html
    /// </summary>
    public class Executor
    {
        /// <summary>
        /// Delegat używany do komunikacji zwrotnej po online
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="suma"></param>
        /// <param name="opisPrac"></param>
        public delegate void PostepPrac(int idx, int suma, string opisPrac = "");

        #region — Properties —
        /// <summary>
        /// Pobranie Tokenu sesji po wykonaniu autoryzacji Connect(...)
        /// </summary>
        public string Token { get; protected set; }
        /// <summary>
        /// Apostawienie lub pobranie ilości dozwolonych wywołań na 60sek
        /// </summary>
        public int ApiCallsLimit = 10;
        /// <summary>
        /// Ilość użytć API wykonanych w ostatnich 60sek
        /// </summary>
        public int LastApiCalls;
        #endregion

        #region — Private fields —
        public string UrlAPI = "";
        public string UrlShop = "";
        public string Login = "";
        public string Password = "";
        public PostepPrac OnPostepPrac;
        /// <summary>
        /// BackgroundWorker pozwalający na przerwanie pobierania listy
        /// </summary>
        public System.ComponentModel.BackgroundWorker Worker;
        private readonly int GetListLimit = 50;
        private readonly int WaitTime = 700;
        private readonly int ReCallMaxLimit = 10;
        #endregion

        #region — Contructors —
        /// <summary>
        /// Klasa pozwalająca na połącenie się z WebApi sklepu oraz na
        /// transakcje (Zapytania typu GET/POST/PUT/DELETE)
        /// </summary>
        public Executor()
        {

        }
        #endregion

        #region — Public methods —
        /// <summary>
        /// Metoda sprawdza czy obiekt jest zalogowany do wskazanego sklepu
        /// </summary>
        public bool Loged { get; private set; }
        /// <summary>
        /// Metoda służy do połącenia do WebApi sklepu
        /// </summary>
        /// <param name="url">Adres sklepu rozpoczynający się od http//..., na końcu nie stawiaj /</param>
        /// <param name="login">Login do sklepu</param>
        /// <param name="password">Hasło do sklepu</param>
        /// <returns></returns>
        public bool Connect(string url, string login, string password)
        {
            // Cleared first, so a failed or throwing reconnect leaves the object logged out.
            Loged = false;
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // ustawienie znanych urli
            UrlAPI = url;
            // The REST path is appended only when it is absent, so a shop address or a full API
            // address both produce the same API base. UrlShop is the same address with that path
            // removed.
            if (url.Contains("/webapi/rest/") == false)
                UrlAPI = url.Replace("/webapi/rest", "") + "/webapi/rest/";

            UrlShop = url.Replace("/webapi/rest/", "").Replace("/webapi/rest", "");

            // This sets the process-wide protocol for every ServicePointManager connection, not
            // only this client.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            RestClient client = new RestClient(UrlAPI);
            RestRequest request = new RestRequest("auth", Method.POST);
            // The credentials go in the form body of the POST, so they never appear in an address.
            request.AddParameter("client_id", login, ParameterType.GetOrPost);
            request.AddParameter("client_secret", password, ParameterType.GetOrPost);

            // Sleep once when the next call would reach the shop's per-minute quota. For example,
            // with ApiCallsLimit 10 and LastApiCalls 9, 9 + 1 >= 10, so the call waits WaitTime
            // (700 ms) first. The counters come from the headers of the previous response, so a
            // fresh Executor starts with LastApiCalls at 0 and never waits on its first call.
            if((LastApiCalls + 1) >= ApiCallsLimit)
                Thread.Sleep(WaitTime);

            // The certificate is accepted only when the platform reports no policy errors. This
            // applies to the login call only, because each other request builds its own
            // RestClient.
            client.RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            }; 

            var result = client.Execute(request);
            // pobranie sczytanych ilości wywołań z zaokrąglenia
            GetApiCallsLimits(result);
            // próbuje pobrać wiadomość z błędu
            if (result.StatusCode == System.Net.HttpStatusCode.InternalServerError ||
                result.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable ||
                result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                result.StatusCode == System.Net.HttpStatusCode.Unauthorized ||
                result.StatusCode == System.Net.HttpStatusCode.MethodNotAllowed ||
                result.StatusCode == System.Net.HttpStatusCode.Forbidden ||
                result.StatusCode == System.Net.HttpStatusCode.NotFound ||
                (int)result.StatusCode == 0)
            {
                // A transport-level message takes priority. Only when it is null is the response
                // body read as the shop's error object.
                if (result.ErrorMessage != null)
                    throw new Exception(result.ErrorMessage);

                var error = jsonSerializer.Deserialize<error_response>(result.Content);
                throw new Exception(error.error + ", " + error.error_description);
            }

            // A successful status with no access_token returns false instead of throwing. Callers
            // must check the return value.
            auth auth = jsonSerializer.Deserialize<auth>(result.Content);
            // w zwróconym obiekcie został zwrócony token
            if (auth.access_token != null)
            {
                // The credentials are stored only on success; later requests send the token alone.
                Token = auth.access_token;
                Login = login;
                Password = password;
                Loged = true;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Metoda służy do wylogowania z WebApi sklepu      
        /// </summary>
        public void Logout()
        {
        }
        /// <summary>
        /// Mateda odowiedzialna za wysłanie zapytnia GET do sklepu, wskazujemy końcówkę
        /// query zapytania poprzez method (przykładowo produts), oraz typ zwracanego obiektu
        /// manager automatycznie go deserializuje
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public T RequestForGetById<T>(string method, int id) where T : new()
        {
            // Every public request needs a successful Connect first. The exceptions thrown are
            // shared static instances, so the same object is thrown each time.
            if (Loged == false)
                throw ShoperExceptions.NotLogged;

            // Ids below 1 are rejected before any network call.
            if (id < 1)
                throw ShoperExceptions.NoIdForGet;

            RestClient client = new RestClient();
            client.BaseUrl = new Uri(UrlAPI);
            RestRequest request;

            request = new RestRequest(method + "/" + id.ToString());
            request.AddParameter("access_token", Token, ParameterType.QueryString);
            request.Method = Method.GET;

            if ((LastApiCalls + 1) >= ApiCallsLimit)
                Thread.Sleep(WaitTime);

            // Holds the error text from the most recent 429 body, so the final exception can carry
            // the server's own message instead of the generic one.
            string lastMess = "";
            // A 429 response is retried up to ReCallMaxLimit (10) times. The waits are 700 ms on
            // most attempts, 2000 ms after attempt 5 and 5000 ms after attempt 9. If every attempt
            // gets a 429, the method sleeps 8 × 700 + 2000 + 5000 = 12600 ms in total, including a
            // sleep after the last attempt, and then throws.
            for (int i = 1; i <= ReCallMaxLimit; i++)
            {
                var result = client.Execute<T>(request);
                // pobranie sczytanych ilości wywołań z zaokrąglenia
                GetApiCallsLimits(result);
                // error przekroczenia ilości wywołań
                if ((int)result.StatusCode == 429)
                {
                    // wyślij informcje o ponownej próbie
                    try { OnPostepPrac(0, 0, @"Osiągnięto limit zapytań, trwa ponawianie rządania (" + i.ToString() + "/" + ReCallMaxLimit.ToString() + ")"); } catch (Exception) { }
                    // odczekaj i ponów
                    if (i == 5)
                        Thread.Sleep(2000);
                    else if (i == 9)
                        Thread.Sleep(5000);
                    else
                        Thread.Sleep(WaitTime);

                    // spróbuj pobrać ostatni opis błędu
                    try
                    {
                        System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                        var error = jsonSerializer2.Deserialize<error_response>(result.Content);
                        if (error.error != null)
                            lastMess = error.error + ", " + error.error_description;
                    }
                    catch (Exception) { }
                    // ponow cykl
                    continue;
                }
                // próbuje pobrać wiadomość z błędu               
                else if (result.StatusCode == System.Net.HttpStatusCode.InternalServerError ||
                    result.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable ||
                    result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                    result.StatusCode == System.Net.HttpStatusCode.Unauthorized ||
                    result.StatusCode == System.Net.HttpStatusCode.MethodNotAllowed ||
                    result.StatusCode == System.Net.HttpStatusCode.Forbidden ||
                    result.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    (int)result.StatusCode == 0)
                {
                    if (result.ErrorMessage != null)
                        throw new Exception(result.ErrorMessage);

                    System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var error = jsonSerializer.Deserialize<error_response>(result.Content);
                    throw new Exception(error.error + ", " + error.error_description);
                }

                // parsowanie do obiektu
                if (result.Data == null && result.ErrorException != null && result.ErrorMessage != "")
                    throw new Exception(result.ErrorMessage);
                else
                    return result.Data;
            }
            // This point is reached only after all retries ended in 429. Any other status either
            // returns or throws inside the loop.
            if (lastMess != "")
                throw new Exception(lastMess);
            else
                throw new Exception("Nie otrzymano odpowiedzi z API sklepu");
        }
        /// <summary>
        /// Mateda odowiedzialna za wysłanie zapytnia GET do sklepu, wskazujemy końcówkę
        /// query zapytania poprzez method (przykładowo produts), oraz typ zwracanego obiektu
        /// manager automatycznie go deserializuje
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        /// <param name="page">Strona wyników z API - przydatne przy zapytaniu listowym</param>
        /// <returns></returns>
        public T RequestForGet<T>(string method, int page=1, Dictionary<string,object> filter = null) where T : new()
        {
            if (Loged == false)
                throw ShoperExceptions.NotLogged;

            RestClient client = new RestClient();
            client.BaseUrl = new Uri(UrlAPI);
            RestRequest request;

            request = new RestRequest(method);
            request.AddParameter("access_token", Token, ParameterType.QueryString);
            request.AddParameter("limit", GetListLimit);
            request.AddParameter("page", page);
            if (filter != null && filter.Count > 0)
            {
                System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                string txt_json = jsSerializer.Serialize(filter);
                request.AddParameter("filters", txt_json);
            }
            request.Method = Method.GET;
            // Forces RestSharp to treat the body as JSON whatever Content-Type the server sends.
            // Without this, result.Data may not be filled.
            request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };

            if ((LastApiCalls + 1) >= ApiCallsLimit)
                Thread.Sleep(WaitTime);

            string lastMess = "";
            for (int i = 1; i <= ReCallMaxLimit; i++)
            {
                var result = client.Execute<T>(request);
                // pobranie sczytanych ilości wywołań z zaokrąglenia
                GetApiCallsLimits(result);
                // error przekroczenia ilości wywołań
                if ((int)result.StatusCode == 429)
                {
                    // wyślij informcje o ponownej próbie
                    try { OnPostepPrac(0, 0, @"Osiągnięto limit zapytań, trwa ponawianie rządania (" + i.ToString() + "/" + ReCallMaxLimit.ToString() + ")"); } catch (Exception) { }
                    // odczekaj i ponów
                    if (i == 5)
                        Thread.Sleep(2000);
                    else if (i == 9)
                        Thread.Sleep(5000);
                    else
                        Thread.Sleep(WaitTime);

                    // spróbuj pobrać ostatni opis błędu
                    try
                    {
                        System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                        var error = jsonSerializer2.Deserialize<error_response>(result.Content);
                        if (error.error != null)
                            lastMess = error.error + ", " + error.error_description;
                    }
                    catch (Exception) { }
                    // ponow cykl
                    continue;
                }
                // próbuje pobrać wiadomość z błędu
                else if (result.StatusCode == System.Net.HttpStatusCode.InternalServerError ||
                    result.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable ||
                    result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                    result.StatusCode == System.Net.HttpStatusCode.Unauthorized ||
                    result.StatusCode == System.Net.HttpStatusCode.MethodNotAllowed ||
                    result.StatusCode == System.Net.HttpStatusCode.Forbidden ||
                    result.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    (int)result.StatusCode == 0)
                {
                    if (result.ErrorMessage != null)
                        throw new Exception(result.ErrorMessage);

                    System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var error = jsonSerializer.Deserialize<error_response>(result.Content);
                    throw new Exception(error.error + ", " + error.error_description);
                }


                // A response that passed the status checks can still carry an error object in its
                // body. Such a body is turned into an exception here instead of being returned as
                // data.
                System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer3 = new System.Web.Script.Serialization.JavaScriptSerializer();
                string erroMess = "";
                try
                {
                    var error = jsonSerializer3.Deserialize<error_response>(result.Content);
                    if (error.error != null)
                        erroMess = error.error + ", " + error.error_description;
                }
                catch (Exception) { }
                if (erroMess != "")
                    throw new Exception(erroMess);
                else
                    // parsowanie do obiektu
                    return result.Data;
            }
            if (lastMess != "")
                throw new Exception(lastMess);
            else
                throw new Exception("Nie otrzymano odpowiedzi z API sklepu");
        }
        /// <summary>
        /// Metoda odowiedzialna za pobranie wszystkich listy rekontów z API
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="method"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<T> RequestForGetList<T>(string method, Dictionary<string, object> filter = null)
        {
            if (Loged == false)
                throw ShoperExceptions.NotLogged;

            // Page 1 is read first because its "pages" field gives the page count. The "list"
            // field holds the records of that page, at most GetListLimit (50) per page.
            var firstPage = RequestForGet<Dictionary<string, object>>(method, 1, filter);
            int pages = int.Parse(firstPage["pages"].ToString());
            List<T> result = Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(firstPage["list"].ToString());
            // Requests pages 2..pages. For example, pages = 3 makes the further calls for page 2
            // and page 3 and reports progress (1, 3) and (2, 3). When pages is 0 or 1, only the
            // first request is made.
            for (var i = 1; i < pages; i++)
            {
                // przerwanie procesu
                if (Worker?.CancellationPending ?? false)
                    break;

                var pageInfo = RequestForGet<Dictionary<string, object>>(method, i + 1, filter);
                var pageRecords = Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(pageInfo["list"].ToString());

                // Concat followed by ToList builds a new list on every page, and the records keep
                // page order.
                result = result.Concat(pageRecords).ToList();
                // A null or throwing progress handler is ignored, so reporting can never stop the
                // download.
                try { OnPostepPrac(i, pages, "Trwa odbieranie danych z API"); } catch { }
            }
            return result;
        }
        /// <summary>
        /// Metoda odowiedzialna za wysłanie zapytnia PUT do sklepu, wskazujemy końcówkę
        /// query zapytania poprzez method (przykładowo produts), oraz zapytanie w formacie json
        /// </summary>
        /// <param name="method"></param>
        /// <param name="bodyInJson">Zapytanie w formacie json</param>
        /// <returns></returns>
        public bool RequestForUpdate(string method, int id, string bodyInJson)
        {
            if (Loged == false)
                throw ShoperExceptions.NotLogged;

            if (id < 1)
                throw ShoperExceptions.NoIdForUpdate;

            RestClient client = new RestClient();
            client.BaseUrl = new Uri(UrlAPI);
            RestRequest request;

            // The id goes into the path, as method + "/" + id.
            request = new RestRequest(method + "/" + id.ToString(), Method.PUT);
            request.AddParameter("access_token", Token, ParameterType.QueryString);
            // With RestSharp's RequestBody parameter, the name sets the content type and the value
            // is the raw JSON body.
            request.AddParameter("application/json", bodyInJson, ParameterType.RequestBody);

            if ((LastApiCalls + 1) >= ApiCallsLimit)
                Thread.Sleep(WaitTime);

            string lastMess = "";
            for (int i = 1; i <= ReCallMaxLimit; i++)
            {
                var result = client.Execute(request);
                // pobranie sczytanych ilości wywołań z zaokrąglenia
                GetApiCallsLimits(result);
                // error przekroczenia ilości wywołań
                if ((int)result.StatusCode == 429)
                {
                    // wyślij informcje o ponownej próbie
                    try { OnPostepPrac(0, 0, @"Osiągnięto limit zapytań, trwa ponawianie rządania (" + i.ToString() + "/" + ReCallMaxLimit.ToString() + ")"); } catch (Exception) { }
                    // odczekaj i ponów
                    if (i == 5)
                        Thread.Sleep(2000);
                    else if (i == 9)
                        Thread.Sleep(5000);
                    else
                        Thread.Sleep(WaitTime);

                    // spróbuj pobrać ostatni opis błędu
                    try
                    {
                        System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                        var error = jsonSerializer2.Deserialize<error_response>(result.Content);
                        if (error.error != null)
                            lastMess = error.error + ", " + error.error_description;
                    }
                    catch (Exception) { }
                    // ponow cykl
                    continue;
                }
                // próbuje pobrać wiadomość z błędu
                else if (result.StatusCode == System.Net.HttpStatusCode.InternalServerError ||
                    result.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable ||
                    result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                    result.StatusCode == System.Net.HttpStatusCode.Unauthorized ||
                    result.StatusCode == System.Net.HttpStatusCode.MethodNotAllowed ||
                    result.StatusCode == System.Net.HttpStatusCode.Forbidden ||
                    result.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    (int)result.StatusCode == 0 || (int)result.StatusCode >= 400)
                {
                    if (result.ErrorMessage != null)
                        throw new Exception(result.ErrorMessage);

                    System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var error = jsonSerializer.Deserialize<error_response>(result.Content);
                    throw new Exception(error.error + ", " + error.error_description);
                }
                // Only a status below 400 that is not 429 counts as success.
                return true;

            }
            if (lastMess != "")
                throw new Exception(lastMess);
            else
                throw new Exception("Nie otrzymano odpowiedzi z API sklepu");
        }
        /// <summary>
        /// Metoda odowiedzialna za wysłanie zapytnia PUT do sklepu, wskazujemy końcówkę
        /// query zapytania poprzez method (przykładowo produts), oraz obiekt w formacie .Net
        /// obiekt zostanie zserializowany do json
        /// </summary>
        /// <param name="method"></param>
        /// <param name="obj">Obiekt w formacie .Net</param>
        /// <returns></returns>
        public bool RequestForUpdate(string method, int id, object obj)
        {
            // JavaScriptSerializer is used here, while list pages are parsed with Newtonsoft.
            // Property names follow the .NET members as JavaScriptSerializer writes them.
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            var jsonBody = jsonSerializer.Serialize(obj);
            return RequestForUpdate(method, id, jsonBody);
        }
        /// <summary>
        /// Metoda odowiedzialna za wysłanie zapytnia POST do sklepu, wskazujemy końcówkę
        /// query zapytania poprzez method (przykładowo produts), oraz zapytanie w formacie json
        /// </summary>
        /// <param name="method"></param>
        /// <param name="bodyInJson">Zapytanie w formacie json</param>
        /// <returns></returns>
        public int RequestForInsert(string method, string bodyInJson)
        {
            if (Loged == false)
                throw ShoperExceptions.NotLogged;

            RestClient client = new RestClient();
            client.BaseUrl = new Uri(UrlAPI);
            RestRequest request;

            request = new RestRequest(method, Method.POST);
            request.AddParameter("access_token", Token, ParameterType.QueryString);
            request.AddParameter("application/json", bodyInJson, ParameterType.RequestBody);

            if ((LastApiCalls + 1) >= ApiCallsLimit)
                Thread.Sleep(WaitTime);


            string lastMess = "";
            for (int i = 1; i <= ReCallMaxLimit; i++)
            {
                var result = client.Execute(request);
                // pobranie sczytanych ilości wywołań z zaokrąglenia
                GetApiCallsLimits(result);
                // error przekroczenia ilości wywołań
                if ((int)result.StatusCode == 429)
                {
                    // wyślij informcje o ponownej próbie
                    try { OnPostepPrac(0, 0, @"Osiągnięto limit zapytań, trwa ponawianie rządania (" + i.ToString() + "/" + ReCallMaxLimit.ToString() + ")"); } catch (Exception) { }
                    // odczekaj i ponów
                    if (i == 5)
                        Thread.Sleep(2000);
                    else if (i == 9)
                        Thread.Sleep(5000);
                    else
                        Thread.Sleep(WaitTime);

                    // spróbuj pobrać ostatni opis błędu
                    try
                    {
                        System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                        var error = jsonSerializer2.Deserialize<error_response>(result.Content);
                        if (error.error != null)
                            lastMess = error.error + ", " + error.error_description;
                    }
                    catch (Exception) { }
                    // ponow cykl
                    continue;
                }
                // próbuje pobrać wiadomość z błędu 
                else if (result.StatusCode == System.Net.HttpStatusCode.InternalServerError ||
                    result.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable ||
                    result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                    result.StatusCode == System.Net.HttpStatusCode.Unauthorized ||
                    result.StatusCode == System.Net.HttpStatusCode.MethodNotAllowed ||
                    result.StatusCode == System.Net.HttpStatusCode.Forbidden ||
                    result.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    (int)result.StatusCode == 0)
                {
                    if (result.ErrorMessage != null)
                        throw new Exception(result.ErrorMessage);

                    System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var error = jsonSerializer.Deserialize<error_response>(result.Content);
                    throw new Exception(error.error + ", " + error.error_description);
                }

                // The shop returns the new record id as the plain response body.
                int newId;
                // pobiera id utworzonego wpisu
                if (int.TryParse(result.Content, out newId))
                    return newId;

                // -1 means the call succeeded but the body was not an integer id.
                return -1;
            }
            if (lastMess != "")
                throw new Exception(lastMess);
            else
                throw new Exception("Nie otrzymano odpowiedzi z API sklepu");
        }
        /// <summary>
        /// Metoda odowiedzialna za wysłanie zapytnia POST do sklepu, wskazujemy końcówkę
        /// query zapytania poprzez method (przykładowo produts), oraz obiekt w formacie .Net
        /// obiekt zostanie zserializowany do json
        /// </summary>
        /// <param name="method"></param>
        /// <param name="obj">Obiekt w formacie .Net</param>
        /// <returns></returns>
        public int RequestForInsert(string method, object obj)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            var jsonBody = jsonSerializer.Serialize(obj);
            return RequestForInsert(method, jsonBody);
        }

        public bool RequestForDelete(string method, int id)
        {
            if (Loged == false)
                throw ShoperExceptions.NotLogged;

            if (id < 1)
                throw ShoperExceptions.NoIdForDelete;

            RestClient client = new RestClient();
            client.BaseUrl = new Uri(UrlAPI);
            RestRequest request;

            request = new RestRequest(method + "/" + id.ToString(), Method.DELETE);
            request.AddParameter("access_token", Token, ParameterType.QueryString);

            if ((LastApiCalls + 1) >= ApiCallsLimit)
                Thread.Sleep(WaitTime);

            string lastMess = "";
            for (int i = 1; i <= ReCallMaxLimit; i++)
            {
                var result = client.Execute(request);
                // pobranie sczytanych ilości wywołań z zaokrąglenia
                GetApiCallsLimits(result);
                // error przekroczenia ilości wywołań
                if ((int)result.StatusCode == 429)
                {
                    // wyślij informcje o ponownej próbie
                    try { OnPostepPrac(0, 0, "Osiągnięto limit zapytań, trwa ponawianie rządania (" + i.ToString() + "/" + ReCallMaxLimit.ToString() + ")"); } catch (Exception) { }
                    // odczekaj i ponów
                    if (i == 5)
                        Thread.Sleep(2000);
                    else if (i == 9)
                        Thread.Sleep(5000);
                    else
                        Thread.Sleep(WaitTime);

                    // spróbuj pobrać ostatni opis błędu
                    try
                    {
                        System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                        var error = jsonSerializer2.Deserialize<error_response>(result.Content);
                        if (error.error != null)
                            lastMess = error.error + ", " + error.error_description;
                    }
                    catch (Exception) { }
                    // ponow cykl
                    continue;
                }

                // próbuje pobrać wiadomość z błędu
                else if (result.StatusCode == System.Net.HttpStatusCode.InternalServerError ||
                    result.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable ||
                    result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                    result.StatusCode == System.Net.HttpStatusCode.Unauthorized ||
                    result.StatusCode == System.Net.HttpStatusCode.MethodNotAllowed ||
                    result.StatusCode == System.Net.HttpStatusCode.Forbidden ||
                    result.StatusCode == System.Net.HttpStatusCode.NotFound ||
                    (int)result.StatusCode == 0 || (int)result.StatusCode >= 400)
                {
                    if (result.ErrorMessage != null)
                        throw new Exception(result.ErrorMessage);

                    System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var error = jsonSerializer.Deserialize<error_response>(result.Content);
                    throw new Exception(error.error + ", " + error.error_description);
                }
                // Same rule as update: only a status below 400 that is not 429 counts as deleted.
                return true;
            }
            if (lastMess != "")
                throw new Exception(lastMess);
            else
                throw new Exception("Nie otrzymano odpowiedzi z API sklepu");
        }
        #endregion

        #region — Private methods —
        /// <summary>
        /// Prywatna metoda wyciągająca wartość ilości wywołań api z ostatniego zapytanie odczytanych z nagłówka
        /// </summary>
        /// <param name="resp"></param>
        private void GetApiCallsLimits(IRestResponse resp)
        {
            // Reset to 10 before reading the headers, so a response without the limit header falls
            // back to 10 and does not keep an older value.
            this.ApiCallsLimit = 10;

            try
            {
                int valueLimit;
                // First() throws when the header is absent, and the catch below swallows it. When
                // the limit header is missing, the calls header is not read either, and
                // LastApiCalls keeps its previous value.
                var paramLimit = resp.Headers.Where(x => x.Name.ToUpper() == "X-SHOP-API-LIMIT").First();
                if (int.TryParse(paramLimit.Value.ToString(), out valueLimit))
                    this.ApiCallsLimit = valueLimit;

                int valueLast;
                // The header name is compared in upper case, so the server's casing of the name
                // does not matter.
                var paramLast = resp.Headers.Where(x => x.Name.ToUpper() == "X-SHOP-API-CALLS").First();
                if (int.TryParse(paramLast.Value.ToString(), out valueLast))
                    this.LastApiCalls = valueLast;
            }
            catch (Exception)
            {

            }
        }
        #endregion

    }
    /// <summary>
    /// Bundles one Executor shared by all helpers, so the call counters and the login are common to
    /// products, stock, orders and languages.
    /// </summary>
    public class ShoperHelper
    {
        /// <summary>
        /// Typ delegatu przekazujący postępy prac
        /// </summary>
        /// <param name="idx">Wartości pozycji obecnej</param>
        /// <param name="sum">Wartość mocksymalna</param>
        /// <param name="desc">Opis pracy wykonywanej</param>
        public delegate void Progress(int idx, int sum, string desc = "");
        /// <summary>
        /// Progress wykonywania prac
        /// </summary>
        public Progress OnProgress;
        /// <summary>
        /// BackgorundWorker pozwalający na zatrzymanie operacji, człowiek z interfejsem graficznym wszystko ogarnie
        /// </summary>
        public System.ComponentModel.BackgroundWorker Worker;

        /// <summary>
        /// Właściwość zwracająca obiekt exceutur'a API - klasa potomna
        /// </summary>
        public Executor Executor = new Executor();

        /// <summary>
        /// Klasa pomocnicza do działań na API sklepu
        /// </summary>
        /// <param name="url">Adres sklepu rozpoczynający się od http</param>
        /// <param name="login">Login do API</param>
        /// <param name="password">Hasło do API</param>
        public ShoperHelper(string url, string login, string password)
        {
            // proba polacznienia do sklepu
            this.Executor.Connect(url, login, password);
            // Helpers are created even when Connect returns false. Their calls then throw
            // NotLogged. A Connect that throws makes this constructor throw.
            this.Products = new ProductsHelper(this.Executor);
            this.Stocks = new StocksHelper(this.Executor);
            this.Orders = new OrdersHelper(this.Executor);
            LanguagesManager = new LanguagesManager(this.Executor);
            // Only product progress is subscribed, and the handler below does nothing, so
            // OnProgress is never raised from here.
            this.Products.OnPostepPrac += Products_OnPostepPrac;
        }

        /// <summary>
        /// Obiekt dostepu do API produktów
        /// </summary>
        public ProductsHelper Products;
        /// <summary>
        /// Obiekt dostepu do API magazynów
        /// </summary>
        public StocksHelper Stocks;
        /// <summary>
        /// Obiekt dostepu do API zamówień
        /// </summary>
        public OrdersHelper Orders;


        ShoperSharp.Managers.LanguagesManager LanguagesManager;
        public EERP ERP;
        public List<languages> GetLangages()
        {
            // Delegates to LanguagesManager, which was created in the constructor with the shared
            // Executor.
            return LanguagesManager.GetAll();
        }

        #region — Private methods —
        private void Products_OnPostepPrac(int idx, int sum, string opis)
        {
        }
        #endregion
    }
}
