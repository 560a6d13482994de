/*
 * Calls the voter API's SearchVoters action with name, zip code and optional birth month and year.
 * The action path is resolved against the base URL given to the constructor, and the deserialized
 * VoterSearchResult is returned.
 */
using BELSARIX.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BELSARIX.Services
{
    public class SearchService : BaseHttpService
    {
        private Uri _apiUri;

        public SearchService(string apiUrl)
        {
            _apiUri = new Uri(apiUrl);
        }

        public async Task<VoterSearchResult> SearchVoters(string firstName, string lastName, string zipCode, int? birthMonth, int? birthYear)
        {
            var url = new Uri(_apiUri, BuildActionUri("SearchVoters", new {firstName, lastName, zipCode, birthMonth, birthYear}));
            return await SendRequestAsync<VoterSearchResult>(url);
        }
    }
}
