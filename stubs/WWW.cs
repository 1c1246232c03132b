// Stand-in for Unity's WWW and WWWForm (UnityEngine): real HTTP through HttpClient; the answer or the error is there at once.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine;

public class WWWForm
{
    internal Dictionary<string, string> fields = new();
    public void AddField(string fieldName, string value) => fields[fieldName] = value;
    public void AddField(string fieldName, int i) => fields[fieldName] = i.ToString();
}

public class WWW : YieldInstruction
{
    /// <summary>
    /// A 5 s timeout here, unlike Unity's WWW, which has none.
    /// </summary>
    static HttpClient client = new() { Timeout = TimeSpan.FromSeconds(5) };
    public string text = "", error;

    public WWW(string url, WWWForm form = null)
    {
        try
        {
            var answer = (form == null ? client.GetAsync(url) : client.PostAsync(url, new FormUrlEncodedContent(form.fields))).Result;
            text = answer.Content.ReadAsStringAsync().Result;
            if (!answer.IsSuccessStatusCode)
                error = answer.ReasonPhrase;
        }
        catch (Exception e)
        {
            error = e.GetBaseException().Message;
        }
    }
}
