/*
 * AddEmail stores the address as sending, builds a Basic-authenticated JSON request for the list's
 * members endpoint and hands it to the base class's Request. It also records the caller's callback
 * under that request object. The base class later reports the outcome through
 * CompletionSuccessfull or CompletionFailed, and both lead to Finish. Finish rewrites the stored
 * entry, then calls and forgets the callback. The PlayerPrefs list and m_Callbacks are shared by
 * all of these, and m_ApiKey and m_ListId must be set before Start, since Start already sends
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace MailChimp
{
    /// <summary>
    /// Subscribes addresses to a MailChimp list through its API (3.0). Addresses are kept in
    /// PlayerPrefs ("MailChimpInfo") until their request succeeds; a failed one stays with Sending
    /// false and every kept address is sent again when the plugin starts.
    /// </summary>
    public class MailchimpPlugin : UniversalServerNegotiator
    {
        // "<key>-<data centre>", e.g. "0123abcd-us1" is served by us1.api.mailchimp.com.
        public string m_ApiKey;
        /// <summary>
        /// Goes into the members URL unchanged.
        /// </summary>
        public string m_ListId;

        private const string m_PrefsKey = "MailChimpInfo";

        /// <summary>
        /// Maps each pending request to its caller's callback, from AddEmail until Finish; the
        /// value may be null, as it is for Start's resends.
        /// </summary>
        private Dictionary<ServerRequest, Action<bool>> m_Callbacks = new Dictionary<ServerRequest, Action<bool>>();

        private void Start()
        {
            // Entries still marked Sending, such as one cut off by the app closing mid-request,
            // are sent again too; each AddEmail re-reads and rewrites the stored list.
            foreach (MailChimpInfoEntity entity in LoadInfo().Emails)
            {
                AddEmail(entity.Email, null);
            }
        }

        public bool IsEmail(string email)
        {
            return Regex.IsMatch(email, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
        }

        public void AddEmail(string email, Action<bool> callback)
        {
            MailChimpInfo info = LoadInfo();
            // Removing first keeps one entry per address, so adding an address again replaces its
            // entry instead of duplicating it.
            info.Emails.RemoveAll(x => x.Email == email);
            info.Emails.Add(new MailChimpInfoEntity { Email = email, Sending = true });
            SaveInfo(info);

            // Takes the text after the last '-': for "0123abcd-us1", LastIndexOf gives 8, so the
            // substring starts at 9, giving "us1". A key without '-' gives -1 + 1 = 0, which is
            // the whole key.
            string dataCentre = m_ApiKey.Substring(m_ApiKey.LastIndexOf('-') + 1);
            string url = "https://" + dataCentre + ".api.mailchimp.com/3.0/lists/" + m_ListId + "/members";
            byte[] data = Encoding.UTF8.GetBytes("{\"email_address\":\"" + email + "\",\"status\":\"subscribed\"}");

            Dictionary<string, string> headers = new Dictionary<string, string>();
            // Basic auth with the user "apikey" and the key as password, base64-encoded.
            headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("apikey:" + m_ApiKey));
            headers["Content-Type"] = "application/json";

            ChimpMailRequest request = new ChimpMailRequest(url, data, email, headers);
            // The request instance itself is the key, so Finish must be given this same object.
            m_Callbacks[request] = callback;
            Request(request);
        }

        protected override void CompletionSuccessfull(ServerRequest request)
        {
            // Success is reported to the callback as false.
            Finish(request, false);
        }

        protected override void CompletionFailed(ServerRequest request)
        {
            Finish(request, true);
        }

        // The callback's argument is true when the request failed.
        private void Finish(ServerRequest request, bool error)
        {
            // The cast holds for every request this class creates in AddEmail.
            string email = ((ChimpMailRequest)request).GetMail();
            MailChimpInfo info = LoadInfo();
            // On success the address leaves the stored list; on failure it is put back with
            // Sending false.
            info.Emails.RemoveAll(x => x.Email == email);
            if (error)
            {
                info.Emails.Add(new MailChimpInfoEntity { Email = email, Sending = false });
            }
            SaveInfo(info);

            // The indexer throws for a request not in the map, so each request may finish only
            // once.
            Action<bool> callback = m_Callbacks[request];
            m_Callbacks.Remove(request);
            callback?.Invoke(error);
        }

        private MailChimpInfo LoadInfo()
        {
            // The "{}" default, or data without an Emails list, is covered by the null check that
            // follows.
            MailChimpInfo info = JsonUtility.FromJson<MailChimpInfo>(PlayerPrefs.GetString(m_PrefsKey, "{}"));
            if (info.Emails == null)
            {
                info.Emails = new List<MailChimpInfoEntity>();
            }
            return info;
        }

        private void SaveInfo(MailChimpInfo info)
        {
            // Save writes to disk now, so the entry survives the app being killed mid-request.
            PlayerPrefs.SetString(m_PrefsKey, JsonUtility.ToJson(info));
            PlayerPrefs.Save();
        }
    }
}
