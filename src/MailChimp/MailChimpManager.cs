/*
 * Serializable containers for a list of email addresses, each with a Sending flag, usable with
 * Unity serialization.
 */
using UnityEngine;


namespace MailChimp
{
    [System.Serializable]
    public class MailChimpInfoEntity
    {
        public string               Email;

        public bool                 Sending;
    }

    [System.Serializable]
    public class MailChimpInfo
    {
        public System.Collections.Generic.List<MailChimpInfoEntity>     Emails;
    }
}
