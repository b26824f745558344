/*
 * Builds a drop-down menu of the current case's qualified products that can be added as adjustment
 * ownerships, and adds each item to DropButton. Each item's command parameter is the product's
 * position in the full QualProducts list. The ownership view model is read from DataContext on
 * Loaded, so before that every command is disabled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Controls.CaseEdit
{
    /// <summary>
    /// Interaction logic for UcAdjOwnershipList.xaml
    /// </summary>
    public partial class UcAdjOwnershipList
    {
        public List<MenuItem> Commands;
        private CaseOwnershipCl _instance;

        public UcAdjOwnershipList()
        {
            InitializeComponent();

            CreateCommands();

            foreach (var command in Commands)
            {
                DropButton.AddMenuItem(command);
            }

            Loaded += UcAdjOwnershipListLoaded;
        }

        private void UcAdjOwnershipListLoaded(object sender, RoutedEventArgs e)
        {
            _instance = DataContext as CaseOwnershipCl;
        }

        private void CreateCommands()
        {
            Commands = new List<MenuItem>();
            // With no products, Commands stays an empty list, so the constructor adds no menu
            // items.
            if (CurrentCaseCl.Instance.QualProducts == null)
            {
                return;
            }
            foreach (var qp in CurrentCaseCl.Instance.QualProducts.Where(q => q.CorpProductId != 10 && 
            q.CorpProductId != 5 && (q.CorpProductId == 10004 || 
            q.ProductType == Product_TypesEnum.Non_Gas || 
            q.ProductType == Product_TypesEnum.Non_Gas || 
            q.ProductType == Product_TypesEnum.Cumable_Scalar || 
            q.ProductType == Product_TypesEnum.Gas)))
            {
                Commands.Add(new MenuItem
                {
                    Header = qp.ProductLabel,
                    Command = new DelegateCommand<int>(ExecuteMethod, CanExecute),
                    CommandParameter = CurrentCaseCl.Instance.QualProducts.IndexOf(qp),
                });
            }
        }

        public void ExecuteMethod(int ndx)
        {
            _instance?.AddAdjOwn(ndx);
            // The expander opens even when no view model has been captured.
            AdjExpander.IsExpanded = true;
        }

        public bool CanExecute(int ndx)
        {
            // A product the ownership already holds is disabled.
            return _instance != null && !_instance.OwnershipHasProduct(ndx);
        }
    }
}
