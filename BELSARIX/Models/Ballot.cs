/*
 * Sample ballot model: a ballot holds races, each race is itself a list of candidates, and each
 * candidate carries a bindable selection flag. ImportMarkings applies saved candidate ids to every
 * candidate, and ExportBallotMarkings collects the selected ids back into a BallotMarkings for the
 * election.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace BELSARIX.Models
{
    public class Ballot
    {
        public int? ElectionId { get; set; }
        public DateTime? ElectionDate { get; set; }
        public bool HasBallot { get; set; }
        public Race[] Races { get; set; }

        /// <summary>
        /// Race is a List&lt;Candidate&gt;, so SelectMany over it flattens every race's candidates
        /// into one sequence.
        /// </summary>
        IEnumerable<Candidate> Candidates => Races.SelectMany(x => x);

        public void ImportMarkings(BallotMarkings markings)
        {
            if (markings == null)
                return;
            // Every candidate is set or cleared, so candidates missing from the markings become
            // unselected.
            foreach (var candidate in Candidates)
                candidate.IsSelected = markings.CandidateIds.Contains(candidate.Id);
        }

        public BallotMarkings ExportBallotMarkings()
        {
            // ElectionId must have a value here; a null ElectionId makes .Value throw
            // InvalidOperationException.
            return new BallotMarkings
            {
                ElectionId = ElectionId.Value,
                CandidateIds = Candidates.Where(x => x.IsSelected).Select(x => x.Id).ToArray()
            };
        }
    }

    /// <summary>
    /// The candidates of one race; serialized as an object so the race keeps its own fields.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Race : List<Candidate>, INotifyPropertyChanged
    {
        /// <summary>
        /// OptIn means only the JsonProperty members below are serialized, not the list contents as
        /// a bare JSON array.
        /// </summary>
        bool _referendumTextVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        [JsonProperty] public string Name { get; set; }
        [JsonProperty] public int NumberToBeElected { get; set; }
        [JsonProperty] public string ReferendumText { get; set; }

        [JsonProperty]
        public Candidate[] Candidates
        {
            // The getter copies the list into a new array. The setter appends rather than
            // replaces, so assigning twice doubles the candidates.
            get => ToArray();
            set => AddRange(value);
        }

        public bool ReferendumTextVisible
        {
            get => _referendumTextVisible;
            set
            {
                // The event is raised even when the value is unchanged.
                _referendumTextVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ReferendumTextVisible)));
            }
        }
    }

    public class Candidate : BindableBase
    {
        bool _isSelected;

        public int Id { get; set; }
        public string Name { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Prism fills in the caller's name, so IsSelected is the property reported.
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// The candidates a voter marked on the sample ballot of one election.
    /// </summary>
    public class BallotMarkings
    {
        public int ElectionId { get; set; }
        public int[] CandidateIds { get; set; }
    }
}
