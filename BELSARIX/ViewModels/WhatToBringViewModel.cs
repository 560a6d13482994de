/*
 * Page view model that adds nothing beyond the base initialization.
 */
using Prism.Navigation;

namespace BELSARIX.ViewModels
{
	public class WhatToBringViewModel : BaseViewModel
	{
		public override void Initialize(INavigationParameters parameters)
		{
			base.Initialize(parameters);
		}
	}
}
