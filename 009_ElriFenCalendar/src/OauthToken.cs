/*
 * Holds a raw access token string and its UTC expiry time.
 */
using System;

namespace ElriFen.Calendar
{
    public class OauthToken
    {
        public DateTime ExpiredDate { get; set; }
        public string Raw { get; set; }
    }

}
