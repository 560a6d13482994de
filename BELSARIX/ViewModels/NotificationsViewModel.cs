/*
 * Manages the current voter's email, SMS and push notification subscriptions. On Initialize it
 * shows the locally stored subscription flags. Each email or SMS command validates its input,
 * calls the data service, shows an alert, and on success reloads the flags from the server.
 * Failure reasons the code recognises get specific alerts; any other reason goes to
 * HandleSubscriptionResult. A NotLiveException sends the app to the maintenance page. Push status
 * is not stored in a field but read from the storage service's subscription id.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

using Unity;
using Prism.Navigation;

using BELSARIX.Services;
using BELSARIX.Models;
using BELSARIX.Infrastructure;

namespace BELSARIX.ViewModels
{
	public class NotificationsViewModel : BaseValidationViewModel
	{
		/// <summary>
		/// Requires a local part of letters, digits and ._%+-, then "@", a domain of letters,
		/// digits, dots and hyphens, then a final dot and 2 to 6 letters. A final label of 7
		/// letters fails.
		/// </summary>
		private const string EMAIL_REGEX = @"^[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,6}$";
		/// <summary>
		/// Accepts an optional leading 1, an area code starting 2-9 (with or without parentheses),
		/// then 3 and 4 digits, with optional dash, space or dot separators. For example, ten bare
		/// digits starting 225 match, but an area code starting with 0 or 1 does not.
		/// </summary>
		private const string PHONE_REGEX = @"^[1]?[- .]?(\([2-9]\d{2}\)|[2-9]\d{2})[- .]?\d{3}[- .]?\d{4}$";
		private const string NOTIFICATION_TITLE = "Notifications";

		private string _emailAddress;
        private string _phoneNumber;
		private bool _hasEmailSubscription;
		private bool _hasSmsSubscription;

        /// <summary>
        /// Read only by HasPushSubscription.
        /// </summary>
        [Unity.Dependency] internal IStorageService StorageService { private get; set; }

        #region Commands

        public ICommand SubscribeEmail => new AsyncCommand(() => Try(DoSubscribeEmail));
        public ICommand UnsubscribeEmail => new AsyncCommand(() => Try(DoUnsubscribeEmail));
        public ICommand SubscribePhone => new AsyncCommand(() => Try(DoSubscribePhone));
        public ICommand UnsubscribePhone => new AsyncCommand(() => Try(DoUnsubscribePhone));
		public ICommand SubscribePush => new AsyncCommand(() => Try(DoSubscribePush));
		public ICommand UnsubscribePush => new AsyncCommand(() => Try(DoUnsubscribePush));

		#endregion
		#region Command Implementations

        public override void Initialize(INavigationParameters parameters)
		{
			base.Initialize(parameters);

			// Initialize does not await the result of Try, so it returns before the stored status
			// has been read.
			Try(InitAsync);
		}

		private async Task InitAsync()
		{
			await UpdateSubscriptionStatus(goToServer: false);
		}

		/// <summary>
		/// Gets the latest info about each type of subscription.  If goToServer is true, this will make a live call to the server,
		/// and will update the locally stored information in the process.  If goToServer is false, this will retrieve the information
		/// stored locally.
		/// </summary>
		internal async Task UpdateSubscriptionStatus(bool goToServer)
		{
			// When called from a subscribe or unsubscribe action, Loading is already true. This
			// method's finally sets it false as soon as the refresh finishes, before the caller's
			// own finally runs.
			Loading = true;
			try
			{
				try
				{
					var status = await VoterDataService.GetSubscriptionInfo(goToServer);
					HasEmailSubscription = status.HasEmailSubscription;
					HasSmsSubscription = status.HasSmsSubscription;
				}
				catch (NotLiveException)
				{
					await NavigationService.NavigateAsync("/MaintenancePage");
					// The return still runs the finally that clears Loading.
					return;
				}
			}
			finally
			{
				Loading = false;
			}
		}


		private async Task DoSubscribeEmail()
		{
			// we want to show invalid email address message now
			EmailAddress = EmailAddress;

			// The key must match the nameof(EmailAddress) name used in the setter's Validate
			// calls.
			if (GetErrors("EmailAddress").Any())
				return;

			try
			{
				try
				{
					// Loading is set inside the try, so the outer finally resets it on every exit
					// path.
					Loading = true;
					var status = await VoterDataService.SubscribeEmail(EmailAddress);
					if (status.Success)
					{
                        AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "A confirmation email will be sent to the email address provided.  You must click the link in the email to verify your email address and complete the subscription.  If you don't receive the confirmation email shortly, please check your spam folder.");
                        // The alert is shown before the refresh, and is not awaited. The refresh
                        // goes to the server, so the flags reflect the server's view rather than
                        // the local copy.
                        await UpdateSubscriptionStatus(goToServer: true);
					}
					else
					{
						// Reason strings are compared exactly. Any reason not listed here is
						// passed to HandleSubscriptionResult.
						if (status.Reason == "SubscriptionAlreadyExists")
						{
                            AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "You are already subscribed at this email address.");
						}
						else
						{
							// This also covers VoterNotFound, which clears the voter and resets
							// navigation.
							await HandleSubscriptionResult(status);
						}
					}
				}
				catch (NotLiveException)
				{
					await NavigationService.NavigateAsync("/MaintenancePage");
					return;
				}
			}
			finally
			{
				Loading = false;
			}

		}

		private async Task DoUnsubscribeEmail()
		{
			// we want to show invalid email address message now
			EmailAddress = EmailAddress;

			if (GetErrors("EmailAddress").Any())
				return;

			try
			{
				try
				{
					Loading = true;
					var status = await VoterDataService.UnsubscribeEmail(EmailAddress);
					if (status.Success)
					{
						AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "This email will be unsubscribed.");
                        await UpdateSubscriptionStatus(goToServer: true);
					}
					else
					{
						if (status.Reason == "SubscriptionNotFound")
						{
							AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "This email is not subscribed.");
						}
						else
						{
                            await HandleSubscriptionResult(status);
						}
					}
				}
				catch (NotLiveException)
				{
					await NavigationService.NavigateAsync("/MaintenancePage");
					return;
				}
			}
			finally
			{
				Loading = false;
			}

		}

		private async Task DoSubscribePhone()
		{
			// we want to show invalid phone number message now
			PhoneNumber = PhoneNumber;

			if (GetErrors("PhoneNumber").Any())
				return;

			try
			{
				try
				{
					Loading = true;
					var status = await VoterDataService.SubscribePhone(PhoneNumber);
					if (status.Success)
					{
						AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "You are now subscribed to SMS notifications.");
                        await UpdateSubscriptionStatus(goToServer: true);
					}
					else
					{
						if (status.Reason == "SubscriptionAlreadyExists")
						{
							AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "You are already subscribed at this phone number.");
						}
						else if (status.Reason == "SubscriptionOptedOut")
						{
							// SMS is the only channel with an opted-out reason handled here.
							AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "We are unable to subscribe this phone number for notifications because you are currently opted out and have a previous opt-in request within the past 30 days.");
						}
						else
						{
							await HandleSubscriptionResult(status);
						}
					}

				}
				catch (NotLiveException)
				{
					await NavigationService.NavigateAsync("/MaintenancePage");
					return;
				}
			}
			finally
			{
				Loading = false;
			}

		}

		private async Task DoUnsubscribePhone()
		{
			// we want to show invalid phone number message now
			PhoneNumber = PhoneNumber;

			if (GetErrors("PhoneNumber").Any())
				return;

			try
			{
				try
				{
					Loading = true;
					var status = await VoterDataService.UnsubscribePhone(PhoneNumber);
					if (status.Success)
					{
						AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "You have unsubscribed from SMS notifications.");
						await UpdateSubscriptionStatus(goToServer: true);
					}
					else
					{
						if (status.Reason == "SubscriptionNotFound")
						{
							AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "This phone number is not subscribed.");
						}
						else
						{
                            await HandleSubscriptionResult(status);
						}
					}
				}
				catch (NotLiveException)
				{
					await NavigationService.NavigateAsync("/MaintenancePage");
					return;
				}
			}
			finally
			{
				Loading = false;
			}

		}

		/// <summary>
		/// CallerMemberName fills callerName with the calling method's name. For example, a call
		/// from DoUnsubscribePhone gives the message "Unrecognized error code in
		/// DoUnsubscribePhone.".
		/// </summary>
		private async Task HandleSubscriptionResult(SubscriptionStatus status, [CallerMemberName] string callerName = "")
		{
			if (status.Reason == "VoterNotFound")
			{
				// This shouldn't ever be the case. The voter was identified in order to make the request.
				// Just clear the stored voter info and navigate back to the main page.
				await VoterDataService.ClearVoter();
				await NavigationService.NavigateAsync("/MainPage");
			}
			else
			{
				// Any reason other than VoterNotFound shows a generic alert and is reported as an
				// error.
				AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "Action failed. Please try again later.");
				var exception = new ApplicationException($"Unrecognized error code in " + callerName + ".");
				// The unrecognised reason travels in the exception's Data under "Code", so
				// analytics can see which reason was returned.
				exception.Data.Add("Code", status.Reason);
				await AnalyticsService.TrackError(exception);
			}
		}

		/// <summary>
		/// There is no input to validate and no server refresh afterwards; the push state is read
		/// back from local storage.
		/// </summary>
		private async Task DoSubscribePush()
		{
			try
			{
				await VoterDataService.SubscribePush();
				// HasPushSubscription has no setter, so the view only rereads the storage id when
				// this explicit notification is raised.
				RaisePropertyChanged(nameof(HasPushSubscription));
				AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "You are now subscribed to push notifications.");
			}
			catch (PushException pe)
			{
				AlertHelper.DisplayAlert(NOTIFICATION_TITLE, pe.Message);
				// Only PushExceptions that wrap another exception are reported to analytics. Those
				// without an inner exception just show their message to the user.
				if (pe.InnerException != null)
				{
					await AnalyticsService.TrackError(pe);
				}
			}
			catch (NotLiveException)
			{
				await NavigationService.NavigateAsync("/MaintenancePage");
			}
			finally
			{
				Loading = false;
			}
		}

		private async Task DoUnsubscribePush()
		{
			try
			{
				try
				{

					await VoterDataService.UnsubscribePush();
					// Raised after the service call, so the view sees the storage id as it stands
					// after unsubscribing.
					RaisePropertyChanged(nameof(HasPushSubscription));
					AlertHelper.DisplayAlert(NOTIFICATION_TITLE, "You have unsubscribed from push notifications.");
				}
				catch (NotLiveException)
				{
					await NavigationService.NavigateAsync("/MaintenancePage");
					return;
				}
			}
			finally
			{
				Loading = false;
			}

		}

        #endregion
		#region Properties

		public string EmailAddress
		{
			get => _emailAddress;
			set
			{
				_emailAddress = value;
				// The required rule and the format rule are separate. The format rule passes empty
				// input, so a blank field shows only "Email address is required." and not also
				// "Invalid email address.".
				Validate(() => !string.IsNullOrWhiteSpace(_emailAddress), "Email address is required.", nameof(EmailAddress));
				Validate(() => string.IsNullOrWhiteSpace(_emailAddress) || Regex.IsMatch(_emailAddress, EMAIL_REGEX), "Invalid email address.", nameof(EmailAddress));
				RaisePropertyChanged();
			}
		}

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                _phoneNumber = value;
				// Same two-rule pattern as EmailAddress: blank input gets only the required
				// message.
				Validate(() => !string.IsNullOrWhiteSpace(_phoneNumber), "Phone number is required.", nameof(PhoneNumber));
				Validate(() => string.IsNullOrWhiteSpace(_phoneNumber) || Regex.IsMatch(_phoneNumber, PHONE_REGEX), "Invalid phone number.", nameof(PhoneNumber));
                RaisePropertyChanged();
            }
        }

		public bool HasSmsSubscription
		{
			get => _hasSmsSubscription;
			set
			{
				_hasSmsSubscription = value;
				RaisePropertyChanged();
			}
		}

		public bool HasEmailSubscription
		{
			get => _hasEmailSubscription;
			set
			{
				_hasEmailSubscription = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Computed from storage on each read. A non-null id counts as subscribed.
		/// </summary>
		public bool HasPushSubscription => StorageService.PushSubscriptionId != null;

        #endregion
        #region Overrides

        /// <summary>
        /// Left empty, so validation happens only in the EmailAddress and PhoneNumber setters.
        /// </summary>
        protected override void ValidateAll()
		{
		}

        #endregion
    }
}
