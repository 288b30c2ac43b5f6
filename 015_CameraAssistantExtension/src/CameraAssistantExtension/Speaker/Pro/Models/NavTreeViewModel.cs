/*
 * Provides lazily loaded tree nodes. A node created with lazyLoading gets a shared placeholder
 * child so the view can show it as expandable, and expanding it replaces the placeholder with the
 * real children from LoadChildren. Audio target nodes override LoadChildren to wrap each child
 * target. Selecting or highlighting a node recomputes its parent's highlight, and that setter
 * carries the state further up toward the root.
 */
using Telvonex.OptimizerCommon.Util;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Linq;

namespace CameraAssistantExtension.Speaker.Pro.Models
{
	internal class AudioProTreeViewItemModel : NavTreeViewItemModel
	{
		private readonly AudioProTargetModel target;

		public AudioProTreeViewItemModel(AudioProTargetModel targetIn, AudioProTreeViewItemModel parentIn)
			: base(parentIn, targetIn.Children.Any())
		{
			target = targetIn;
		}

		public string Id => target.Id;
		public override string Title => target.Name;
		public AudioProTargetTypes Type => target.Type;
		public AudioProTargetModel Target => target;

		protected override void LoadChildren()
		{
			target.Children.ForEach(t => Children.Add(new AudioProTreeViewItemModel(t, this)));
		}
	}

	internal class NavTreeViewItemModel : ObservableObject
	{
		public RangedObservableCollection<NavTreeViewItemModel> Children { get; } = new RangedObservableCollection<NavTreeViewItemModel>();

		public NavTreeViewItemModel(string title)
		{
			Title = title;
		}

		protected NavTreeViewItemModel(NavTreeViewItemModel parentIn, bool lazyLoading)
		{
			Parent = parentIn;
			if (lazyLoading)
			{
				Children.Add(Dummy);
			}
		}

		private NavTreeViewItemModel()
		{
		}

		public virtual string Title { get; }
		public NavTreeViewItemModel Parent { get; }
		/// <summary>
		/// True only while the single child is the shared placeholder, that is, before the first
		/// expansion.
		/// </summary>
		public bool ContainsDummy => Children.Count == 1 && Children.First() == Dummy;

		private bool isEnabled = false;
		public bool IsEnabled
		{
			get => isEnabled;
			set => SetProperty(ref isEnabled, value);
		}

		private bool isSelected;
		public bool IsSelected
		{
			get => isSelected;
			set
			{
				SetProperty(ref isSelected, value);
				if (Parent != null)
				{
					Parent.IsHighlighted = Parent.Children.Where(c => c.IsSelected).Any();
				}
			}
		}

		private bool isExpanded;
		public bool IsExpanded
		{
			get => isExpanded;
			set
			{
				SetProperty(ref isExpanded, value);
				// Children load on the first expand only; later expands or collapses find no
				// placeholder and load nothing.
				if (ContainsDummy)
				{
					Children.Remove(Dummy);
					LoadChildren();
				}
			}
		}

		private bool isHighlighted;
		public bool IsHighlighted
		{
			get => isHighlighted;
			set
			{
				SetProperty(ref isHighlighted, value);
				if (Parent != null)
				{
					Parent.IsHighlighted = Parent.Children.Where(c => c.IsHighlighted).Any();
				}
			}
		}

		protected virtual void LoadChildren()
		{
			// virtual on purpose
		}

		/// <summary>
		/// One instance is shared by every lazy node and is matched by reference in ContainsDummy.
		/// </summary>
		private static readonly NavTreeViewItemModel Dummy = new NavTreeViewItemModel();
	}
}
