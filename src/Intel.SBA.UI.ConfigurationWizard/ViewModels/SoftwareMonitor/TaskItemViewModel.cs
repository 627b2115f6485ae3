/*
 * Holds the view state of one entry in a reorderable list of tasks: selection, whether it can be
 * deleted, its name and its position. Each of these setters raises a change notification on every
 * assignment, even when the value is the same. The move-up, move-down and delete commands do no
 * list work themselves. They hand this item to callbacks that the owning list assigns after
 * construction. Until a callback is set, its command does nothing.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Intel.SBA.Common.UI;
using Intel.SBA.SoftwareMonitor.Common;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SoftwareMonitor
{
	internal class TaskItemViewModel : ViewModelBase
	{
		public TaskItemViewModel()
			: base(false)
		{
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				_isSelected = value;
				NotifyPropertyChanged("IsSelected");
			}
		}

		public bool CanDelete
		{
			get
			{
				return _canDelete;
			}
			set
			{
				_canDelete = value;
				NotifyPropertyChanged("CanDelete");
			}
		}

		/// <summary>
		/// Plain auto-properties: reassigning NewSwMonitorApp or Software raises no change
		/// notification, so bound controls do not refresh.
		/// </summary>
		public bool NewSwMonitorApp { get; set; }

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				NotifyPropertyChanged("Name");
			}
		}

		public SoftwareData Software { get; set; }

		public int Position
		{
			get
			{
				return _position;
			}
			set
			{
				_position = value;
				NotifyPropertyChanged("Position");
			}
		}

		/// <summary>
		/// These delegates are typed by the owning view model, and the item cannot reorder or
		/// remove itself without them.
		/// </summary>
		public SoftwareMonitorViewModel.ReArrangeOrderUpCallback ReArrangeOrderUpCallback { get; set; }

		public SoftwareMonitorViewModel.ReArrangeOrderDownCallback ReArrangeOrderDownCallback { get; set; }

		public SoftwareMonitorViewModel.RemoveTaskFromListCallback RemoveTaskFromListCallback { get; set; }

		public ICommand MoveUpCommand
		{
			get
			{
				// Each read of the property builds a new RelayCommand. The command ignores its
				// parameter and passes this item instead, so the owner knows which row asked to
				// move.
				return new RelayCommand(param =>
																{
																	if (ReArrangeOrderUpCallback != null)
																	{
																		ReArrangeOrderUpCallback(this);
																	}
																}
					);
			}
		}

		public ICommand MoveDownCommand
		{
			get
			{
				return new RelayCommand(param =>
																{
																	if (ReArrangeOrderDownCallback != null)
																	{
																		ReArrangeOrderDownCallback(this);
																	}
																}
					);
			}
		}

		public ICommand DeleteCommand
		{
			get
			{
				// Removal is left entirely to the owner's callback. The command itself does not
				// consult CanDelete.
				return new RelayCommand(param =>
																{
																	if (RemoveTaskFromListCallback != null)
																	{
																		RemoveTaskFromListCallback(this);
																	}
																}
					);
			}
		}

		private bool _canDelete;
		private bool _isSelected;
		private string _name;
		private int _position;
	}
}
