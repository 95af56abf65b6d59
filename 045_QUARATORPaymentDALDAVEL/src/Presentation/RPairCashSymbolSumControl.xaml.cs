/*
 * Lets the user edit a bounded list of cash symbol and sum pairs that is bound in through
 * PairCollection. Removing a pair never takes it out of the collection; it is only flagged
 * Deleted, and Pairs rebuilds a filtered copy of the live pairs on each read. IsEditableAdd and
 * IsEditableDelete combine IsEditableMode, the current selection and a per-owner cap on the number
 * of pairs. Whenever the collection, the mode, the selection or the pairs change, PropertyChanged
 * is raised for these derived properties so that bindings read them again. When the grid selection
 * moves, the current pair's selectable cash symbols are narrowed to those not already taken by
 * another live pair.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QUARATOR.Business;
using QUARATOR.Business.Client;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.View.Presenter;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
	public partial class RPairCashSymbolSumControl : RObservableContentControl
	{
		public RPairCashSymbolSumControl()
		{
			this.InitializeComponent();
		}

		public RPairCashSymbolSumCollection PairCollection
		{
			get
			{
				return (RPairCashSymbolSumCollection)base.GetValue(RPairCashSymbolSumControl.PairCollectionProperty);
			}
			set
			{
				base.SetValue(RPairCashSymbolSumControl.PairCollectionProperty, value);
			}
		}

		private static void CollectionUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RPairCashSymbolSumControl control = d as RPairCashSymbolSumControl;
			control.RaisePropertyChanged<RPairCashSymbolSumCollection>(() => control.Pairs);
			control.RaisePropertyChanged<bool>(() => control.IsEditableAdd);
		}

		public bool IsEditableMode
		{
			get
			{
				return (bool)base.GetValue(RPairCashSymbolSumControl.IsEditableModeProperty);
			}
			set
			{
				base.SetValue(RPairCashSymbolSumControl.IsEditableModeProperty, value);
			}
		}

		private static void IsEditableModeUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RPairCashSymbolSumControl control = d as RPairCashSymbolSumControl;
			control.RaisePropertyChanged<bool>(() => control.IsEditableAdd);
			control.RaisePropertyChanged<bool>(() => control.IsEditableDelete);
		}

		public bool IsEditableAdd
		{
			get
			{
				// Pairs.Count counts only non-deleted pairs; with owner TypeID 948 the cap is 3,
				// so three live pairs turn adding off.
				return this.Pairs != null && this.IsEditableMode && (long)this.Pairs.Count < this.CountPairs;
			}
		}

		public bool IsEditableDelete
		{
			get
			{
				// Needing more than one live pair keeps the last remaining pair from being
				// deleted.
				return this.IsEditableMode && this.CurrentPair != null && this.Pairs.Count > 1;
			}
		}

		public Visibility VisibilityDescription
		{
			get
			{
				return (Visibility)base.GetValue(RPairCashSymbolSumControl.VisibilityDescripctionProperty);
			}
			set
			{
				base.SetValue(RPairCashSymbolSumControl.VisibilityDescripctionProperty, value);
			}
		}

		private static void VisibilityDescriptionUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RPairCashSymbolSumControl control = d as RPairCashSymbolSumControl;
			control.View.Description.Visibility = control.VisibilityDescription;
		}

		public RPairCashSymbolSumCollection Pairs
		{
			get
			{
				// A new collection with the same Owner is built on every read. When PairCollection
				// is null, the collection from the previous read is returned, or null if none was
				// ever built.
				if (this.PairCollection != null)
				{
					this.pairs = new RPairCashSymbolSumCollection(this.PairCollection.Owner);
					foreach (RPairCashSymbolSum pair in this.PairCollection)
					{
						if (!pair.Deleted)
						{
							this.pairs.Add(pair);
						}
					}
				}
				return this.pairs;
			}
		}

		private decimal CountPairs
		{
			get
			{
				if (this.PairCollection != null)
				{
					// Caps: TypeID 951 allows 6 pairs, 948 and 745 allow 3, and 949 allows 2. Any
					// other TypeID keeps the value from an earlier read, which starts at 0 and
					// then blocks adding.
					if (this.PairCollection.Owner.TypeID == 951L)
					{
						this.countpairs = 6M;
					}
					else if (this.PairCollection.Owner.TypeID == 948L)
					{
						this.countpairs = 3M;
					}
					else if (this.PairCollection.Owner.TypeID == 949L)
					{
						this.countpairs = 2M;
					}
					else if (this.PairCollection.Owner.TypeID == 745L)
					{
						this.countpairs = 3M;
					}
					return this.countpairs;
				}
				return 0M;
			}
		}

		public RPairCashSymbolSum CurrentPair
		{
			get
			{
				return this.objCurrentPair;
			}
			set
			{
				this.objCurrentPair = value;
				base.RaisePropertyChanged<bool>(() => this.IsEditableDelete);
			}
		}

		public ICommand AddPairCommand
		{
			get
			{
				// Each read returns a new command that wraps AddPair.
				return new RDelegateCommand(delegate()
				{
					this.AddPair();
				});
			}
		}

		private void AddPair()
		{
			// The cap is checked again here. The new pair, with an empty RSum and marked New, goes
			// into PairCollection and not into the Pairs copy, because that copy is rebuilt on the
			// next read. Notifications are raised even when nothing is added.
			if ((long)this.Pairs.Count < this.CountPairs)
			{
				RPairCashSymbolSum item = new RPairCashSymbolSum(this.PairCollection.Owner, new RSum(), string.Empty)
				{
					New = true
				};
				this.PairCollection.Add(item);
			}
			base.RaisePropertyChanged<RPairCashSymbolSumCollection>(() => this.Pairs);
			base.RaisePropertyChanged<bool>(() => this.IsEditableAdd);
			base.RaisePropertyChanged<bool>(() => this.IsEditableDelete);
		}

		public ICommand DeletePairCommand
		{
			get
			{
				return new RDelegateCommand(delegate()
				{
					this.DeletePair();
				});
			}
		}

		private void DeletePair()
		{
			if (this.CurrentPair != null)
			{
				// The pair stays in PairCollection; the Deleted flag alone hides it from Pairs and
				// from the symbol check.
				this.CurrentPair.Deleted = true;
			}
			base.RaisePropertyChanged<RPairCashSymbolSumCollection>(() => this.Pairs);
			base.RaisePropertyChanged<bool>(() => this.IsEditableDelete);
			base.RaisePropertyChanged<bool>(() => this.IsEditableAdd);
		}

		private RCashSymbolCollection CheckActualCashSymbols(RPairCashSymbolSumCollection pairCollection)
		{
			// Each of the current pair's PartialCashSymbols is kept unless a live pair other than
			// the current one already uses its code. For example, with codes A, B and C, the
			// current pair on A and another live pair on B, the result is A and C.
			RCashSymbolCollection cashSymbols = new RCashSymbolCollection();
			foreach (RCashSymbol cashSymbol in this.CurrentPair.PartialCashSymbols)
			{
				bool isActual = true;
				foreach (RPairCashSymbolSum pair in pairCollection)
				{
					if (!pair.Deleted && cashSymbol.Code == pair.Symbol && cashSymbol.Code != this.CurrentPair.Symbol)
					{
						isActual = false;
					}
				}
				if (isActual)
				{
					cashSymbols.Add(cashSymbol);
				}
			}
			return cashSymbols;
		}

		private void RDataGrid1_OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
		{
			if (this.CurrentPair != null)
			{
				this.CurrentPair.ActualCashSymbols = this.CheckActualCashSymbols(this.PairCollection);
				// After ActualCashSymbols is replaced, Symbol and CurrentCashItem are passed back
				// through their setters with their current values.
				this.CurrentPair.Symbol = this.CurrentPair.Symbol;
				this.CurrentPair.CurrentCashItem = this.CurrentPair.CurrentCashItem;
			}
		}

		public static readonly DependencyProperty PairCollectionProperty = DependencyProperty.Register("PairCollection", typeof(RPairCashSymbolSumCollection), typeof(RPairCashSymbolSumControl), new PropertyMetadata(new PropertyChangedCallback(RPairCashSymbolSumControl.CollectionUpdated)));

		public static readonly DependencyProperty IsEditableModeProperty = DependencyProperty.Register("IsEditableMode", typeof(bool), typeof(RPairCashSymbolSumControl), new PropertyMetadata(new PropertyChangedCallback(RPairCashSymbolSumControl.IsEditableModeUpdated)));

		/// <summary>
		/// It is registered under the name VisibilityDescription, which is the name the CLR wrapper
		/// and bindings use.
		/// </summary>
		public static readonly DependencyProperty VisibilityDescripctionProperty = DependencyProperty.Register("VisibilityDescription", typeof(Visibility), typeof(RPairCashSymbolSumControl), new PropertyMetadata(new PropertyChangedCallback(RPairCashSymbolSumControl.VisibilityDescriptionUpdated)));

		/// <summary>
		/// Holds the last filtered copy built by Pairs; countpairs likewise keeps the last cap
		/// worked out.
		/// </summary>
		private RPairCashSymbolSumCollection pairs;

		private decimal countpairs;

		private RPairCashSymbolSum objCurrentPair;
	}
}
