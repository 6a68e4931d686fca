/*
 * Describes a POST call that can be stored as XML and later turned into a BestHTTP request. Only
 * ApiName and PostDataDictionary are serialized; the URL is rebuilt from ApiName, and the form has
 * to be supplied again.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using BestHTTP;

[Serializable]
public class PostDataInformation : IWWWCreatable
{
    [XmlIgnore]
    public WWWForm Form { get; set; }
    [XmlIgnore]
    public string Url { get { return APIUtil.GetAPIUrl(ApiName); } }
    public PostDataDictionary PostDataDictionary { get; set; }
    public string ApiName { get; set; }
   
    public PostDataInformation() { }
    public PostDataInformation(WWWForm form, string apiName, PostDataDictionary postDataDictionary)
    {
        Form = form;
        PostDataDictionary = postDataDictionary;
        ApiName = apiName;
    }

    /// <summary>
    /// Form must be set before this is called, because its bytes become the raw request body; the
    /// read/write timeout is 30 seconds.
    /// </summary>
    public HTTPRequest CreateRequest()
    {
        HTTPRequest request = new HTTPRequest(new System.Uri(Url), HTTPMethods.Post);
        request.RawData = Form.data;
        request.ReadWriteTimeout = TimeSpan.FromMilliseconds(30000);
        return request;
    }
}
