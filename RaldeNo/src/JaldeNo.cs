/*
 * Wraps a remote licensing, update and logging web service. Public static methods in RalbeMex
 * build an endpoint path or a small JSON body and send it through POSTdataToClient or
 * GETdataFromClient, then turn the reply into a string, a DataTable or an exception. Both
 * transport helpers append the path to the shared web_service_uri. On failure they return an empty
 * string and put the reason in an out parameter, so every caller tests for "" first. JsonHelper
 * maps replies onto the DataContract classes below. Nested members arrive as JSON text and are
 * parsed a second time, for example actionResult into StatusMsg or table into JsonDataTableDetail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RaldeNo
{
    /// <summary>
    /// Holds two families of converters. Serialize and Deserialize2 use DataContractJsonSerializer,
    /// which honours the [DataMember] attributes. Deserialize and Deserialize_CaseSensitive ignore
    /// attributes and match public property names by reflection.
    /// </summary>
    public class JsonHelper
    {

        /// <summary>
        /// The serializer is built from obj.GetType() rather than typeof(T), so the runtime type's
        /// contract is written. The stream's bytes are then decoded as UTF-8 into the returned
        /// string.
        /// </summary>
        public static string Serialize<T>(T obj)
        {

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());

            MemoryStream ms = new MemoryStream();

            serializer.WriteObject(ms, obj);

            string retVal = Encoding.UTF8.GetString(ms.ToArray());

            ms.Dispose();

            return retVal;

        }

        /// <summary>
        /// A throwaway instance is created only to get the runtime type for the serializer;
        /// ReadObject's result then replaces it. T therefore needs a public parameterless
        /// constructor. The input string is encoded as UTF-16 bytes before it is read.
        /// </summary>
        public static T Deserialize2<T>(string json)
        {
            T obj = Activator.CreateInstance<T>();

            MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(json));

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());

            obj = (T)serializer.ReadObject(ms);

            ms.Close();

            ms.Dispose();

            return obj;

        }

        /// <summary>
        /// The JSON is read into a flat dictionary; a JSON null literal yields an empty dictionary,
        /// so every property falls to the not-found branch. Each public property is then filled
        /// from the first key that matches it ignoring case. Values go through ToString, so a
        /// nested object or array becomes its JSON text. That is why callers can deserialize
        /// members such as actionResult or newUpdates again. Example: {"TotalRec":5} sets totalRec
        /// to "5".
        /// </summary>
        public static T Deserialize<T>(string json_data)
        {
            T obj = Activator.CreateInstance<T>();

            Dictionary<String, Object> result = JsonConvert.DeserializeObject<Dictionary<String, Object>>(json_data) ?? new Dictionary<String, Object>();

            Type objType = obj.GetType();

            System.Reflection.PropertyInfo[] props = objType.GetProperties();

            for (int i = 0; i < props.Length; i++)
            {

                // Records whether any key matched, so the fallback below runs only for properties
                // absent from the JSON.
                Boolean isFound = false;
                foreach (string key in result.Keys)
                {
                    if (props[i].Name.ToLower() == key.ToLower())
                    {
                        isFound = true;
                        string val = "";
                        // A JSON null leaves val as "" rather than passing null on.
                        if (result[key] != null)
                        {
                            val = result[key].ToString();
                        }

                        // Int32 properties are parsed, and empty or null input becomes 0. For
                        // example "x":null gives val "", then "0", then 0. Text that is not an
                        // integer makes Int32.Parse throw.
                        if (props[i].PropertyType == typeof(Int32))
                        {
                            if (val == "")
                            {
                                val = "0";
                            }
                            props[i].SetValue(obj, Int32.Parse(val), null);
                        }
                        else
                        {
                            // Every non-Int32 property is assigned a string, so those properties
                            // must be string typed for SetValue to accept the value.
                            props[i].SetValue(obj, val, null);
                        }
                        // Stops at the first match. When two keys differ only in case, the one
                        // enumerated first wins.
                        break;
                    }
                }
                // If the key is not found, set the value to an empty string
                if (!isFound)
                {
                    // An absent key leaves a string property as "" instead of null, so callers can
                    // compare without null checks.
                    props[i].SetValue(obj, "", null);
                }
            }
            return obj;
        }

        /// <summary>
        /// Applies the same conversion rules as Deserialize, but looks each property up by its
        /// exact name with ContainsKey. A key such as "Status" therefore does not fill a property
        /// named status.
        /// </summary>
        public static T Deserialize_CaseSensitive<T>(string json_data)
        {
            T obj = Activator.CreateInstance<T>();

            Dictionary<String, Object> result = JsonConvert.DeserializeObject<Dictionary<String, Object>>(json_data) ?? new Dictionary<String, Object>();

            Type objType = obj.GetType();

            System.Reflection.PropertyInfo[] props = objType.GetProperties();
            for (int i = 0; i < props.Length; i++)
            {
                if (result.ContainsKey(props[i].Name)) //true
                {
                    string val = "";
                    if (result[props[i].Name] != null)
                    {
                        val = result[props[i].Name].ToString();
                    }
                    if (props[i].PropertyType == typeof(Int32))
                    {
                        if (val == "")
                        {
                            val = "0";
                        }
                        props[i].SetValue(obj, Int32.Parse(val), null);
                    }
                    else
                    {
                        props[i].SetValue(obj, val, null);
                    }
                }
                else
                {
                    props[i].SetValue(obj, "", null);
                }
            }
            return obj;
        }

    }

    /// <summary>
    /// Reply envelope for CheckNewerVersions. newUpdates carries a JSON array as text, totalRec
    /// carries the record count as text, and actionResult carries the JSON text of a StatusMsg.
    /// </summary>
    [DataContract]
    public class NewUpdatesResponse
    {
        [DataMember]
        public string newUpdates { get; set; }
        [DataMember]
        public string totalRec { get; set; }
        [DataMember]
        public string actionResult { get; set; }

    }


    /// <summary>
    /// A status and message pair. Callers compare status with "Suc" or test for a "Fail" prefix.
    /// EmitDefaultValue = false makes DataContractJsonSerializer omit a member whose value is null.
    /// </summary>
    [DataContract]
    public class StatusMsg
    {
        [DataMember(EmitDefaultValue = false)]
        public string status
        {
            get;
            set;
        }

        [DataMember(EmitDefaultValue = false)]
        public string msg
        {
            get;
            set;
        }
    }


    /// <summary>
    /// One element of the newUpdates array. Its member names are the same as the five DataTable
    /// columns built in CheckNewerVersions.
    /// </summary>
    [DataContract]
    public class NewUpdates
    {
        [DataMember]
        public string released_version { get; set; }
        [DataMember]
        public string newer_version { get; set; }
        [DataMember]
        public string download_uri { get; set; }
        [DataMember]
        public string released_desc { get; set; }
        [DataMember]
        public string released_date { get; set; }
    }

    /// <summary>
    /// Reply envelope for ExecSQL. status and msg report the outcome, and table holds the JSON text
    /// of a JsonDataTableDetail.
    /// </summary>
    [DataContract]
    public class JsonDataTable
    {
        [DataMember]
        public string status { get; set; }
        [DataMember]
        public string msg { get; set; }
        [DataMember]
        public string table { get; set; }
    }

    /// <summary>
    /// Both members are JSON array texts: tablestruct lists column descriptions and tabledata lists
    /// row objects keyed by column name.
    /// </summary>
    [DataContract]
    public class JsonDataTableDetail
    {
        [DataMember]
        public string tablestruct { get; set; }
        [DataMember]
        public string tabledata { get; set; }
    }

    /// <summary>
    /// Describes one result column. ExecSQL reads DataType but still creates every column as
    /// string.
    /// </summary>
    [DataContract]
    public class JsonDataTableStruct
    {
        [DataMember]
        public string ColumnName { get; set; }
        [DataMember]
        public string DataType { get; set; }
    }

    /// <summary>
    /// Has the same shape as the body that WriteAppAccessLog posts.
    /// </summary>
    [DataContract]
    public class AppAccessRequest
    {
        [DataMember]
        public string ext_ip { get; set; }

        [DataMember]
        public string fun_id { get; set; }

    }

    /// <summary>
    /// Has the same shape as the body that WriteAppAccessLogDetails posts.
    /// </summary>
    [DataContract]
    public class AppAccessDetailRequest
    {
        [DataMember]
        public string log_id { get; set; }

        [DataMember]
        public string fun_id { get; set; }

    }


    /// <summary>
    /// Each endpoint method follows the same steps: build a path or a JSON body, call a transport
    /// helper, then interpret "". What "" turns into differs by method: "Fail:" plus the message,
    /// "Fail", "Suc", null, the bare message, or an exception.
    /// </summary>
    public class RalbeMex
    {

        /// <summary>
        /// Base prefix for every request. It is public, static and writable, so changing it
        /// redirects all later calls made through both helpers.
        /// </summary>
        public static string web_service_uri = "https://www.service-host.example/WcfWebService.svc/v2";


        /// <summary>
        /// Sends postData as a POST to web_service_uri + uri and returns the reply body. On any
        /// exception, or a status description other than "OK", it returns "" and sets msg to the
        /// reason; on success msg stays "".
        /// </summary>
        private static string POSTdataToClient(string uri, String ContentType, String postData, out String msg)
        {
            string retVal = "";
            msg = "";
            try
            {
                WebRequest request = WebRequest.Create(web_service_uri + uri);
                // 1,200,000 ms is 20 minutes, far longer than the 60 s that the GET helper allows.
                request.Timeout = 1200000;
                request.Method = "POST";

                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentType = ContentType;
                request.ContentLength = byteArray.Length;
                // The request stream is opened only when there is a body to write; ContentLength
                // is already set to match.
                if (byteArray.Length > 0)
                {
                    Stream dataStream = request.GetRequestStream();
                    dataStream.Write(byteArray, 0, byteArray.Length);
                    dataStream.Close();
                }
                WebResponse response = request.GetResponse();

                // The status description is captured before the body is read and is checked only
                // after all streams are closed.
                var status = ((HttpWebResponse)response).StatusDescription;
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                retVal = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                response.Close();

                // Non-success HTTP codes usually make GetResponse throw a WebException and end in
                // the catch below. This check covers replies that arrive with some other
                // description.
                if (status != @"OK")
                {
                    msg = status;
                    return "";
                }
                // A reply sent as one JSON string literal is unwrapped: the outer quotes are cut
                // off and each \" becomes ". For example "{\"a\":1}" becomes {"a":1}. An empty
                // body makes Substring throw, and the general catch then returns "" with that
                // exception's text in msg.
                if (retVal.Substring(0, 1) == @"""")
                {
                    retVal = retVal.Substring(1, retVal.Length - 2);
                    retVal = retVal.Replace(@"\""", @"""");

                }
            }
            catch (WebException wex)
            {
                // Timeouts, DNS errors and error status codes all land here, with their message
                // passed back through msg.
                msg = wex.Message;
                retVal = "";
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                retVal = "";
            }

            return retVal;
        }


        /// <summary>
        /// Behaves like POSTdataToClient, including the unwrapping and the "" plus msg failure
        /// contract, but uses GET and a 60-second timeout.
        /// </summary>
        private static string GETdataFromClient(string uri, String ContentType, String postData, out String msg)
        {
            string retVal = "";
            msg = "";
            try
            {
                WebRequest request = WebRequest.Create(web_service_uri + uri);
                request.Timeout = 60000;
                request.Method = "GET";

                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentType = ContentType;
                request.ContentLength = byteArray.Length;
                // Every caller in this class passes an empty body, so ContentLength is 0 and no
                // request stream is opened.
                if (byteArray.Length > 0)
                {
                    Stream dataStream = request.GetRequestStream();
                    dataStream.Write(byteArray, 0, byteArray.Length);
                    dataStream.Close();
                }
                WebResponse response = request.GetResponse();

                var status = ((HttpWebResponse)response).StatusDescription;
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                retVal = reader.ReadToEnd();
                reader.Close();
                responseStream.Close();
                response.Close();

                if (status != @"OK")
                {
                    msg = status;
                    return "";
                }
                // Applies the same single-string unwrapping as the POST helper.
                if (retVal.Substring(0, 1) == @"""")
                {
                    retVal = retVal.Substring(1, retVal.Length - 2);
                    retVal = retVal.Replace(@"\""", @"""");

                }
            }
            catch (WebException wex)
            {
                msg = wex.Message;
                retVal = "";
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                retVal = "";
            }

            return retVal;
        }

        /// <summary>
        /// Both ids are concatenated into the path as raw segments, without escaping. Any failure
        /// is reported only as "Fail", and the reason in msg is discarded.
        /// </summary>
        public static string GetUsagePeriodOnline(string software_id, string encrypted_cpu_id)
        {
            string uri = "/GetUsagePeriod/" + software_id + "/" + encrypted_cpu_id;
            String ContentType = "application/json";
            string msg;
            var resultStr = GETdataFromClient(uri, ContentType, "", out msg);
            if (resultStr == "")
            {
                return "Fail";
            }
            return resultStr;
        }

        /// <summary>
        /// Returns a table of newer releases, or null when the service reports that the current
        /// version is the latest. It throws on a transport failure or a "Fail" status. Callers must
        /// therefore handle null separately from a table with no rows.
        /// </summary>
        public static DataTable CheckNewerVersions(string software_id, string current_version)
        {
            string uri = "/CheckNewerVersions/" + software_id + "/" + current_version;
            String ContentType = "application/json";
            string msg;
            var resultStr = GETdataFromClient(uri, ContentType, "", out msg);
            var result = new DataTable();

            if (resultStr == "")
            {
                // A transport failure becomes an exception carrying the helper's message.
                throw new Exception(msg);
            }
            // Case-insensitive mapping, so totalRec, newUpdates and actionResult are filled
            // whatever their case in the reply.
            var newUpdatesResponse = JsonHelper.Deserialize<NewUpdatesResponse>(resultStr);
            //latest version [approved in web_license function ] has only totalRec on response!

            var total_rec = int.Parse(newUpdatesResponse.totalRec);
            
            //latest version has totalRec=0 [approved in web_license function ] 
            if (total_rec == 0)
            {
                // With a count of zero, actionResult holds JSON text and is parsed again into
                // StatusMsg. A status starting with "Fail" raises the server's msg; any other
                // status means no newer version exists.
                var actionResult = JsonHelper.Deserialize<StatusMsg>(newUpdatesResponse.actionResult);
                if (actionResult.status.StartsWith("Fail"))
                {
                    throw new Exception(actionResult.msg);
                }
                else //means latest version [approved in web_license function ]
                {
                    return null;
                }
            }
            //Another Response type: [ marked with newUpdates
            //[ marked with newUpdates, totalRec"
            else
            {
                // The array text is parsed element by element, and each element's JSON is mapped
                // to NewUpdates and copied into a row. If the array is empty, the table keeps its
                // five string columns but has no rows.
                var newUpdatesToken = JArray.Parse(newUpdatesResponse.newUpdates);
                result.Columns.Add("released_version", typeof(string));
                result.Columns.Add("newer_version", typeof(string));
                result.Columns.Add("download_uri", typeof(string));
                result.Columns.Add("released_desc", typeof(string));
                result.Columns.Add("released_date", typeof(string));
                for (var i = 0; i < newUpdatesToken.Count; i++) //newUpdates token
                {
                    var newUpdatesRecord = JsonHelper.Deserialize<NewUpdates>(newUpdatesToken[i].ToString());
                    
                    DataRow newRow = result.NewRow();
                    newRow["released_version"] = newUpdatesRecord.released_version;
                    newRow["newer_version"] = newUpdatesRecord.newer_version;
                    newRow["download_uri"] = newUpdatesRecord.download_uri;
                    newRow["released_desc"] = newUpdatesRecord.released_desc;
                    newRow["released_date"] = newUpdatesRecord.released_date;
                    result.Rows.Add(newRow);
                }
            }
            return result;
        }

        /// <summary>
        /// Posts the IP and the tick count, the tick sent as a decimal string under l_access_time.
        /// It returns the service's reply text, or "Fail:" plus the transport message.
        /// </summary>
        public static string SaveUserAccessData(string ip, long tick)
        {
            //save user ip, access time to log
            string uri = "/SaveUserAccessData";
            String ContentType = "application/json";
            string msg;
            var jsonData = new JObject(new JProperty("ext_ip", ip), new JProperty("l_access_time", tick.ToString()));
            var postData = JsonConvert.SerializeObject(jsonData);
            var resultStr = POSTdataToClient(uri, ContentType, postData, out msg);
            if (resultStr == "")
            {
                return "Fail:" + msg;
            }
            else
            {
                return resultStr;
            }

        }


        /// <summary>
        /// Posts ext_ip and fun_id to /AppAccessLog. It returns the raw reply, or "Fail:" plus the
        /// transport message.
        /// </summary>
        public static string WriteAppAccessLog(string ext_ip, string fun_id)
        {
            //save log data
            string uri = "/AppAccessLog";
            String ContentType = "application/json";
            string msg;
            var jsonData = new JObject(new JProperty("ext_ip", ext_ip), new JProperty("fun_id", fun_id));
            var postData = JsonConvert.SerializeObject(jsonData);
            var resultStr = POSTdataToClient(uri, ContentType, postData, out msg);
            if (resultStr == "")
            {
                return "Fail:" + msg;
            }
            else
            {
                return resultStr;
            }

        }

        /// <summary>
        /// Posts log_id and fun_id to /AppAccessLog/detail, with the same "Fail:" convention as
        /// WriteAppAccessLog.
        /// </summary>
        public static string WriteAppAccessLogDetails(string log_id, string fun_id)
        {
            //save details log data
            string uri = "/AppAccessLog/detail";
            String ContentType = "application/json";
            string msg;
            var jsonData = new JObject(new JProperty("log_id", log_id), new JProperty("fun_id", fun_id));
            var postData = JsonConvert.SerializeObject(jsonData);
            var resultStr = POSTdataToClient(uri, ContentType, postData, out msg);
            if (resultStr == "")
            {
                return "Fail:" + msg;
            }
            else
            {
                return resultStr;
            }

        }

        /// <summary>
        /// Posts the license key, software id, CPU id and external IP. Unlike most methods here, an
        /// empty result, including one caused by a transport failure, is returned as "Suc". Any
        /// non-empty reply text is returned unchanged for the caller to interpret.
        /// </summary>
        public static string CheckLicenseOnline_New(string license_key, string software_id, string user_CPU_id, string Act_user_ext_IP)
        {
            string uri = "/CheckLicenseNew";
            String ContentType = "application/json";
            string msg;
            var jsonData = new JObject(new JProperty("license_key", license_key),
                new JProperty("software_id", software_id),
                new JProperty("user_CPU_id", user_CPU_id),
                new JProperty("Act_user_ext_IP", Act_user_ext_IP));
            var postData = JsonConvert.SerializeObject(jsonData);
            var resultStr = POSTdataToClient(uri, ContentType, postData, out msg);
            if (resultStr == "")
            {
                return "Suc";
            }
            else
            {
                return resultStr;
            }
        }

        /// <summary>
        /// Works like CheckLicenseOnline_New but sends encrypted_sale_id to /CheckLicense. An empty
        /// result likewise maps to "Suc".
        /// </summary>
        public static string CheckLicenseOnline(string encrypted_sale_id, string software_id, string user_CPU_id, string Act_user_ext_IP)
        {
            string uri = "/CheckLicense";
            String ContentType = "application/json";
            string msg;
            var jsonData = new JObject(new JProperty("encrypted_sale_id", encrypted_sale_id),
                new JProperty("software_id", software_id),
                new JProperty("user_CPU_id", user_CPU_id),
                new JProperty("Act_user_ext_IP", Act_user_ext_IP));
            var postData = JsonConvert.SerializeObject(jsonData);
            var resultStr = POSTdataToClient(uri, ContentType, postData, out msg);
            if (resultStr == "")
            {
                return "Suc";
            }
            else
            {
                return resultStr;
            }
        }
        /// <summary>
        /// Posts the five ticket fields as strings. It returns the reply, or "Fail:" plus the
        /// transport message.
        /// </summary>
        public static string CreateTicket(string sup_type_id, string sup_subject, string sup_description, string email, string user_IP)
        {
            string uri = "/CreateTicket";
            String ContentType = "application/json";
            string msg;
            var jsonData = new JObject(new JProperty("sup_type_id", sup_type_id),
                new JProperty("sup_subject", sup_subject),
                new JProperty("sup_description", sup_description),
                new JProperty("email", email),
                new JProperty("user_IP", user_IP));
            var postData = JsonConvert.SerializeObject(jsonData);
            var resultStr = POSTdataToClient(uri, ContentType, postData, out msg);
            if (resultStr == "")
            {
                return "Fail:" + msg;
            }
            else
            {
                return resultStr;
            }
        }
        /// <summary>
        /// Posts the already-encoded key, CPU id and IP values as given. A transport failure yields
        /// "Fail:6:" plus the message; this prefix is distinct from the plain "Fail:" used
        /// elsewhere.
        /// </summary>
        public static string ActivateLicenseOnline_New(string en_license_key,
        string software_id,
        string encode_cpuID,
        string encoded_external_IP,
        string encoded_internal_IP)
        {
            string uri = "/ActivateLicenseNew";
            String ContentType = "application/json";
            string msg;
            var jsonData = new JObject(new JProperty("en_license_key", en_license_key),
                new JProperty("software_id", software_id),
                new JProperty("encode_cpuID", encode_cpuID),
                new JProperty("encoded_external_IP", encoded_external_IP),
                new JProperty("encoded_internal_IP", encoded_internal_IP));
            var postData = JsonConvert.SerializeObject(jsonData);
            var resultStr = POSTdataToClient(uri, ContentType, postData, out msg);
            if (resultStr == "")
            {
                return "Fail:6:" + msg;
            }
            else
            {
                return resultStr;
            }
        }

        /// <summary>
        /// Posts software_id, user_CPU_id and r_datetime exactly as passed. It returns the reply,
        /// or "Fail:" plus the transport message.
        /// </summary>
        public static string FirstRun(string software_id, string user_CPU_id, string r_datetime)
        {
            string uri = "/FirstRun";
            String ContentType = "application/json";
            string msg;
            var jsonData = new JObject(new JProperty("software_id", software_id),
                new JProperty("user_CPU_id", user_CPU_id),
                new JProperty("r_datetime", r_datetime));
            var postData = JsonConvert.SerializeObject(jsonData);
            var resultStr = POSTdataToClient(uri, ContentType, postData, out msg);
            if (resultStr == "")
            {
                return "Fail:" + msg;
            }
            else
            {
                return resultStr;
            }
        }

        /// <summary>
        /// value is appended to the path as a raw segment. On failure the bare transport message is
        /// returned without any "Fail" prefix.
        /// </summary>
        public static string SendUserIPInfo(string value)
        {

            string uri = "/gstest/" + value;
            String ContentType = "application/json";
            string msg;
            var resultStr = GETdataFromClient(uri, ContentType, "", out msg);
            if (resultStr == "")
            {
                return msg;
            }
            else
            {
                return resultStr;
            }
        }




        /// <summary>
        /// Posts the credentials and the SQL text and rebuilds the reply as a DataTable with only
        /// string columns. A transport failure returns null. A non-"Suc" status throws with the
        /// server's msg. Otherwise the table text is parsed in two stages, column descriptions
        /// first and then row objects.
        /// </summary>
        public static DataTable ExecSQL(string email, string pwd, string sql)
        {
            string uri = "/ExecSQL";
            String ContentType = "application/json";
            string msg;
            var jsonData = new JObject(new JProperty("email", email), new JProperty("pwd", pwd), new JProperty("sql", sql));
            var postData = JsonConvert.SerializeObject(jsonData);
            var resultStr = POSTdataToClient(uri, ContentType, postData, out msg);
            var result = new DataTable();
            if (resultStr == "")
            {
                var ex = new Exception(msg);
                return null;
            }
            var jData = JsonHelper.Deserialize<JsonDataTable>(resultStr);
            
                if (jData.status != "Suc")
                {
                    throw new Exception(jData.msg);
                }
            
                else
                {
                    // table is nested JSON text; tablestruct drives the columns and tabledata
                    // supplies the rows.
                    var tableObj = JsonHelper.Deserialize<JsonDataTableDetail>(jData.table);
                    var tokens = JArray.Parse(tableObj.tablestruct);
                    var tableColumns = new List<JsonDataTableStruct>();
                    for (var i = 0; i < tokens.Count; i++)
                    {
                        var jsonCol = JsonHelper.Deserialize<JsonDataTableStruct>(tokens[i].ToString());
                        // Columns are added to result and to tableColumns in the same loop. This
                        // keeps the list aligned index for index with the table, which
                        // DeserializeJson2Table relies on.
                        result.Columns.Add(jsonCol.ColumnName, typeof(string));
                        tableColumns.Add(jsonCol);
                    }
                    var tokens2 = JArray.Parse(tableObj.tabledata);
                    for (var i = 0; i < tokens2.Count; i++)
                    {
                        DataRow newRow = result.NewRow();
                        // Each row element is passed on as its JSON text and written into a fresh
                        // row before that row is added.
                        DeserializeJson2Table(ref tableColumns, tokens2[i].ToString(), ref newRow);
                        result.Rows.Add(newRow);
                    }
                }
                return result;
        }
        /// <summary>
        /// Fills aRow by position: entry i of tableColumns is written to aRow[i], matched by column
        /// name ignoring case. For example, with columns [Id, Name] and {"name":"x"}, aRow[0]
        /// becomes "" and aRow[1] becomes "x". JSON nulls and absent keys both become "".
        /// </summary>
        public static void DeserializeJson2Table(ref List<JsonDataTableStruct> tableColumns, string json_data, ref DataRow aRow)
        {

            Dictionary<String, Object> result = JsonConvert.DeserializeObject<Dictionary<String, Object>>(json_data);

            for (int i = 0; i < tableColumns.Count; i++)
            {
                Boolean isFound = false;
                foreach (string key in result.Keys)
                {
                    if (tableColumns[i].ColumnName.ToLower() == key.ToLower())
                    {
                        isFound = true;
                        string val = "";
                        if (result[key] != null)
                        {
                            val = result[key].ToString();
                        }
                        else
                        {
                            val = "";
                        }
                        // Writes by index, not by name, so the list order must match the table's
                        // column order.
                        aRow[i] = val;
                        break;
                    }
                }
                // If the column is not found, set the value to an empty string
                if (!isFound)
                {
                    aRow[i] = "";
                }
            }
        }
        /// <summary>
        /// Returns the ads text that the service places in msg when status is "Suc". Every other
        /// outcome, including transport failure, a non-"Suc" status or any exception thrown while
        /// parsing, returns "".
        /// </summary>
        public static string GetAds(string software_id)
        {
            try
            {
                string uri = @"/GetAds/" + software_id;
                String ContentType = "application/json";
                string msg;
                var resultStr = GETdataFromClient(uri, ContentType, "", out msg);
                if (resultStr == "")
                {
                    return "";
                }
                //instance StatusMsg from JSON-encoded string
                var tStrMsg = JsonHelper.Deserialize<StatusMsg>(resultStr);
                //if successful then ads will be stored in StatusMsg.msg
                if (tStrMsg.status == "Suc")
                {
                    return tStrMsg.msg;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                //do nothing, just return empty string
                return "";
            }
        }
    }
}
