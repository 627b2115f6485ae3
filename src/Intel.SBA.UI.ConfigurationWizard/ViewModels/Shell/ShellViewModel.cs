using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Intel.SBA.Common.UI;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell
{
    /// <summary>
    /// Exported so MEF can compose the shell and fill AvailableFeatures through the ImportMany
    /// contract.
    /// </summary>
    [Export]
    internal class ShellViewModel : ConfigurationWizardViewModelBase
    {
        /// <summary>
        /// Stays -1 until Load finds at least one feature. After that it indexes NavigationItems,
        /// which holds one item per selected feature in sort order.
        /// </summary>
        private int CurrentIndex { get; set; }

        #region Members
        /// <summary>
        /// Selected List Features
        /// </summary>
        private List<FeatureViewModel> SelectedFeatures { get; set; }

        /// <summary>
        /// Available List Features
        /// </summary>
        [ImportMany("FeatureAttribute")]
        internal IEnumerable<FeatureViewModel> AvailableFeatures { get; set; }

        /// <summary>
        /// DetailsViewModel To Bind To DetailsView
        /// </summary>
        private object _detailsViewModel;

        /// <summary>         
        /// BackEnabled         
        /// </summary>         
        private bool _backEnabled;

        /// <summary>
        /// BackIsVisible
        /// </summary>
        private bool _backIsVisible;

        /// <summary>
        /// What to show in the BackNavigationCobtrol button
        /// </summary>
        private string _backNavigationText;

        /// <summary>
        /// Collection Of FeatureViewModel To Bind to NavigatioView
        /// </summary>
        private ObservableCollection<NavigationItemViewModel> _navigationItems;

        /// <summary>         
        /// NextEnabled         
        /// </summary>         
        private bool _nextEnabled;

        /// <summary>
        /// NextIsVisible
        /// </summary>
        private bool _nextIsVisible;

        /// <summary>
        /// What to show in the NextNavigationControl
        /// </summary>
        private string _nextNavigationText;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ShellViewModel()
        {
            CurrentProduct = Product.All;
            NavigationItems = new ObservableCollection<NavigationItemViewModel>();
            SelectedFeatures = new List<FeatureViewModel>();
            CurrentIndex = -1;

            BackNavigationText = Resources_Wizard.ShellViewModel_Back;
            NextNavigationText = Resources_Wizard.Next_Button;
        }
        #endregion Constructor

        #region public Member
        /// <summary>
        /// DetailsViewModel To Bind To DetailsView
        /// *** Binding to Views.DetailsView ***
        /// </summary>
        public object DetailsViewModel
        {
            get { return _detailsViewModel; }
            set
            {
                _detailsViewModel = value;
                NotifyPropertyChanged("DetailsViewModel");
            }
        }

        /// <summary>
        /// Whether or not the Back button should be enabled
        /// </summary>
        public bool BackEnabled
        {
            get { return _backEnabled; }
            set
            {
                _backEnabled = value;
                NotifyPropertyChanged("BackEnabled");
            }
        }

        /// <summary>
        /// Command That Lead To BackWard Position
        /// *** Binding to MainWindow_xaml BackNavigation UserControl ***
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    NavigationItems[CurrentIndex].ItemSelected = false;
                    // Back never moves CurrentIndex below 0.
                    if (CurrentIndex > 0)
                    {
                        CurrentIndex--;
                        NavigationItems[CurrentIndex].ItemSelected = true;
                        // Refreshes the details view, Back visibility and the Next/Finish caption
                        // for the new index.
                        Navigate(this);
                    }
                }, comandParam => (true));
            }
        }

        /// <summary>
        /// Whether or not the BackestPageNavigation should be visible.
        /// *** Binding to MainWindow_xaml BackNavigation UserControl***
        /// </summary>
        public bool BackIsVisible
        {
            get { return _backIsVisible; }
            set
            {
                _backIsVisible = value;
                NotifyPropertyChanged("BackIsVisible");
            }
        }

        /// <summary>
        /// What to Show in BackNavigationButton
        /// *** Binding to MainWindow_xaml BackNavigation UserControl***
        /// </summary>
        public string BackNavigationText
        {
            get { return _backNavigationText; }
            set
            {
                _backNavigationText = value;
                NotifyPropertyChanged("BackNavigationText");
            }
        }

        /// <summary>
        /// Whether or not the NextPageNavigation button should be enabled
        /// </summary>
        public bool NextEnabled
        {
            get { return _nextEnabled; }
            set
            {
                _nextEnabled = value;
                NotifyPropertyChanged("NextEnabled");
            }
        }

        /// <summary>
        /// Command That Lead To forword Position
        /// *** Binding to MainWindow_xaml Next UserControl ***
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    if (CurrentIndex < NavigationItems.Count)
                    {
                        // Validate runs before IsFeatureValidated is read. A page that fails
                        // validation leaves CurrentIndex unchanged and stays selected.
                        NavigationItems[CurrentIndex].ViewModel.Validate();
                        if (NavigationItems[CurrentIndex].ViewModel.IsFeatureValidated)
                        {
                            NavigationItems[CurrentIndex].ItemSelected = false;
                            CurrentIndex++;
                            // Moving past the last page, whose button reads Finish, shuts the
                            // application down instead of navigating.
                            if (CurrentIndex < NavigationItems.Count)
                            {
                                NavigationItems[CurrentIndex].ItemSelected = true;
                                Navigate(this);
                            }
                            else
                            {
                                //Exit
                                Application.Current.Shutdown();
                            }
                        }
                    }
                }, comandParam => (true));
            }
        }

        /// <summary>
        /// Whether or not the Next Page Navigation should be visible.
        /// *** Binding to MainWindow_xaml Next UserControl***
        /// </summary>
        public bool NextIsVisible
        {
            get { return _nextIsVisible; }
            set
            {
                _nextIsVisible = value;
                NotifyPropertyChanged("NextIsVisible");
            }
        }

        /// <summary>
        /// What to Show in NextPageNavigation button
        /// *** Binding to MainWindow_xaml Next UserControl***
        /// </summary>
        public string NextNavigationText
        {
            get { return _nextNavigationText; }
            set
            {
                _nextNavigationText = value;
                NotifyPropertyChanged("NextNavigationText");
            }
        }

        /// <summary>
        /// Collection Of FeatureViewModel To Bind to NavigatioView
        /// *** Binding to NavigationView ***
        /// </summary>
        public ObservableCollection<NavigationItemViewModel> NavigationItems
        {
            get { return _navigationItems; }
            set
            {
                _navigationItems = value;
                NotifyPropertyChanged("NavigationItems");
            }
        }
        #endregion public Member

        #region Methods

        #region public Methods

        /// <summary>
        /// Load Selected Features Into NavigationItems And DetailsView ViewModel.
        /// </summary>
        public void Load()
        {
            //--if: From AS upgrade to SAA, should not show the views before Scale Installer and all localization views.
            if(ImportSettingsFromOldSetup)
            {
                // Matched on the localized display name, so the feature's Name must equal this
                // resource string exactly.
                var scaleInstallFeature = AvailableFeatures.FirstOrDefault(feature => feature.Name.Equals(Resources_Wizard.Scale_Installer));
                if (scaleInstallFeature != null)
                {
                    var scaleInstallerSortOrder = scaleInstallFeature.SortOrder;
                // Keeps features whose SortOrder is at least the Scale Installer's, and drops the
                // two localization pages. With Scale Installer at 5, features at 3 and 4 go and 5
                // stays. The result is a lazy query, evaluated by the sort below.
                AvailableFeatures = AvailableFeatures.Where(feature => ((feature.SortOrder >= scaleInstallerSortOrder)
                                                                            && !IsLocalization(feature.Name)));
                }
            }

            // OrderBy is stable, so features with equal SortOrder keep the order in which they
            // were imported.
            IOrderedEnumerable<FeatureViewModel> sortedAvailableFeatures = AvailableFeatures.OrderBy(feature => feature.SortOrder);
            foreach (FeatureViewModel availableFeature in sortedAvailableFeatures)
            {
                // Every available feature gets the product, including those filtered out below.
                availableFeature.CurrentProduct = CurrentProduct;
                // Bit test: a feature is kept only when every flag in CurrentProduct is also set
                // in AvailableEdition. With editions 0b011, product 0b001 passes and product 0b100
                // fails.
                if ((availableFeature.AvailableEdition & CurrentProduct) == CurrentProduct)
                {
                    SelectedFeatures.Add(availableFeature);
                }
            }

            //Populate The NavigationItems
            foreach (FeatureViewModel viewModel in SelectedFeatures)
            {
                NavigationItems.Add(
                    new NavigationItemViewModel
                    {
                        CurrentProduct = CurrentProduct,
                        Name = viewModel.Name,
                        NeedCertificate = viewModel.NeedCertificate,
                        ViewModel = viewModel
                    });
            }

            // Only features that implement ILoadableModel are loaded. They load in sort order,
            // after every navigation item exists.
            IEnumerable<ILoadableModel> loadablesEnum =
                SelectedFeatures.OfType<ILoadableModel>().Select(loadable => loadable);

            foreach (ILoadableModel loadable in loadablesEnum)
            {
                loadable.Load();
            }

            // With no matching feature, CurrentIndex stays -1, the details view stays empty, and
            // the navigation flags keep their default false.
            if (SelectedFeatures.Count > 0)
            {
                //Current Index is the first Item in NavigationItem
                CurrentIndex = 0;
                DetailsViewModel = NavigationItems[CurrentIndex].ViewModel;

                //Make the first item NavigationItem is selected
                NavigationItems[CurrentIndex].ItemSelected = true;
                NextIsVisible = true;
                BackEnabled = true;
                NextEnabled = true;
            }
        }

        /// <summary>
        /// Uses == on strings, which is an exact, case-sensitive comparison with the two localized
        /// page names.
        /// </summary>
        private static bool IsLocalization(string name)
        {
            return name == Resources_Wizard.LocalizationViewModel_LocalizationViewModel_LOCALIZATION || name == Resources_Wizard.LocalizationDetailsViewModel_LOCALIZATION_DETAILS;
        }

        #endregion public Methods

        #region private methods
        private void Navigate(ShellViewModel svw)
        {
            // Back is hidden only on the first page.
            BackIsVisible = (CurrentIndex != 0);

            if (CurrentIndex <= NavigationItems.Count - 1 || CurrentIndex >= NavigationItems.Count - 1)
            {
                // The details view switches before NevigationLoad runs, and the page receives the
                // shell itself.
                DetailsViewModel = NavigationItems[CurrentIndex].ViewModel;
                NavigationItems[CurrentIndex].ViewModel.NevigationLoad(svw);
            }

            // The last page shows Finish, because Next from there exits the wizard.
            NextNavigationText = (CurrentIndex == NavigationItems.Count - 1) ? Resources_Wizard.ShellViewModel_Navigate_Finish : Resources_Wizard.Next_Button;
        }
        #endregion private methods
        #endregion
    }
}
