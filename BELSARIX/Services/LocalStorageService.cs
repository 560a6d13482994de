/*
 * Stores app state as JSON strings in the Xamarin.Forms Application.Current.Properties dictionary:
 * a login key, a push token, a push subscription id and per-election ballot markings. Reads and
 * writes go through GetStoredValue and SetStoredValue, which use Json.NET. A stored value that
 * fails to deserialize is removed and the exception rethrown. Saving markings for one election
 * deletes the stored markings of every other election id, so at most one election's markings
 * remain after a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELSARIX.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BELSARIX.Services
{
    class LocalStorageService : IStorageService
    {
        private const string PUSH_TOKEN_KEY = "PUSH_KEY";
        private const string LOGIN_KEY = "LoginId";
        private const string SUBSCRIPTION_ID_KEY = "SUBSCRIPTION_ID_KEY";
        private const string MARKINGS_PREFIX = "Choices_";

        public bool IsPersisted
        {
            // Only checks that the key exists, so a stored login that later fails to deserialize
            // still counts as persisted.
            get => Application.Current.Properties.ContainsKey(LOGIN_KEY);
        }

        public void Persist(LoginKey key)
        {
            SetStoredValue(LOGIN_KEY, key); 
        }

        public LoginKey GetPersistedInfo()
        {
            return GetStoredValue<LoginKey>(LOGIN_KEY);
        }

        public async Task RemoveVoterKeys()
        {
            if (Application.Current.Properties.ContainsKey(LOGIN_KEY))
                Application.Current.Properties.Remove(LOGIN_KEY);

            // Awaited here, unlike the saves in SetStoredValue and SaveBallotMarkings, which are
            // started and not awaited.
            await Application.Current.SavePropertiesAsync();
        }

        public BallotMarkings GetBallotMarkings(int electionId)
        {
            var key = GetKey(electionId);
            return GetStoredValue<BallotMarkings>(key);
        }

        public void SaveBallotMarkings(BallotMarkings markings)
        {
            var json = JsonConvert.SerializeObject(markings);

            // Runs before the write, so the key for the current election survives. For example,
            // saving election 7 removes "Choices_3" but keeps "Choices_7", which is then
            // overwritten.
            CleanOldMarkings(markings.ElectionId);
            Application.Current.Properties[GetKey(markings.ElectionId)] = json;
            Application.Current.SavePropertiesAsync();
        }

        public string PushToken
        {
            get
            {
                return GetStoredValue<string>(PUSH_TOKEN_KEY);
            }
            set
            {
                SetStoredValue(PUSH_TOKEN_KEY, value); 
            }
        }

        public int? PushSubscriptionId
        {
            get 
            {
                return GetStoredValue<int?>(SUBSCRIPTION_ID_KEY);
            }
            set
            {
                SetStoredValue(SUBSCRIPTION_ID_KEY, value);
            }
        }

        private string GetKey(int id)
        {
            return $"{MARKINGS_PREFIX}{id}";
        }

        private void CleanOldMarkings(int currentId)
        {
            // ToArray takes a snapshot of the keys, so removing entries inside the loop does not
            // change the collection being enumerated.
            var markingKeys = Application.Current.Properties.Keys.Where(x => x.StartsWith(MARKINGS_PREFIX)).ToArray();
            foreach (var key in markingKeys)
            {
                // Any key with the prefix whose remainder is not an integer makes int.Parse throw
                // and stops the cleanup.
                var id = int.Parse(key.Substring(MARKINGS_PREFIX.Length));
                if (id != currentId)
                {
                    Application.Current.Properties.Remove(key);
                    Application.Current.SavePropertiesAsync().Wait();
                }
            }
        }
            

        private T GetStoredValue<T>(string key)
        {
            if (Application.Current.Properties.ContainsKey(key))
            {
                try
                {
                   // The stored value must be a string. A non-string throws InvalidCastException,
                   // which is caught below like a JSON error.
                   return JsonConvert.DeserializeObject<T>((string)Application.Current.Properties[key]);
                }
                catch (Exception) 
                {
                    Application.Current.Properties.Remove(key);
                    Application.Current.SavePropertiesAsync().Wait();
                    throw;
                }
            }
           
            // A missing key yields null for LoginKey, string and int?.
            return default(T);
        }

        private void SetStoredValue(string key, object value)
        {
            // Strings are serialized too, so a token is stored with JSON quotes and
            // GetStoredValue<string> reads it back unquoted.
            Application.Current.Properties[key] = JsonConvert.SerializeObject(value);
            Application.Current.SavePropertiesAsync();
        }

    }
}
