using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Testing
{
    /// <summary>
    /// A set of URLs and methods used to post our bug report to the Trello board.
    /// </summary>
    public class TrelloApi
    {
        //URL to post the basic info about the post
        private const string TRELLO_POST_CARD_URL = "https://api.trello.com/1/cards/";
        //URL to post the files about the post (screenshots, logs, etc)
        private const string TRELLO_POST_CARD_ATTACHMENT_URL = "https://api.trello.com/1/cards/{0}/attachments";
        //status from the last file transmission
        private string _apiResponse;

        //This actually posts the information
        public IEnumerator AddCard(string title, string description, IEnumerable<string> filePaths)
        {
            // Reset for each card; PostRequest stores every successful response body here.
            _apiResponse = string.Empty;
            var post = new WWWForm();
            post.AddField("name", title);
            post.AddField("desc", description);
            post.AddField("idList", PlatformSettings.TrelloBugListId);
            yield return PostRequest(post, TRELLO_POST_CARD_URL);
            
            // The card id is taken from the first "key":"value" pair of the response, so the id
            // has to come first. Example: {"id":"abc","name":...} gives result[0] = {"id":"abc",
            // which splits into {"id" and "abc" and then has its quotes stripped to abc.
            var result = _apiResponse.Split(',');
            var card = result[0].Split(':');
            var cardId = card[1].Replace("\"", "");

            // One request per file, sent one after another.
            foreach (var filePath in filePaths)
            {
                var url = string.Format(TRELLO_POST_CARD_ATTACHMENT_URL, cardId);
                post = new WWWForm();
                post.AddField("name", IOWrapper.GetFileName(filePath));
                post.AddBinaryData("file", File.ReadAllBytes(filePath));
                // Only .png files are labelled image/png; everything else, logs included, is sent
                // as application/json.
                post.AddField("mimeType", filePath.EndsWith(".png") ? "image/png" : "application/json");
                yield return PostRequest(post, url);
            }
        }
        
        private IEnumerator PostRequest(WWWForm post, string url)
        {

            // The key and token go in the query string of every request.
            url = $"{url}?key={PlatformSettings.TrelloKey}&token={PlatformSettings.TrelloToken}";
            var www = UnityWebRequest.Post(url, post);
            // Sends the form with a fixed length rather than in chunks.
            www.chunkedTransfer = false;
            yield return www.SendWebRequest();
            // The exception ends the coroutine, so any remaining attachments are never sent.
            if (www.isNetworkError || www.isHttpError)
            {
                throw new Exception($"Error: {www.error}({www.downloadHandler.text})");
            }

            _apiResponse = www.downloadHandler.text;
        }
    }
}
