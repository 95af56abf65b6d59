using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// класс реализует типовое меню поставщика по категории, позволяет выбрать услугу или перейти на поставщика более высоко уровня
    /// </summary>
    public class TreeKindOfPaymentActivity : RBasePhaseActivity
    {
        /// <summary>
        /// конструктор 
        /// </summary>
        /// <param name="scriptState"></param>
        public TreeKindOfPaymentActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// получение моделиЖ возвращает модель представления
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel() => new Applications.ViewModels.TreeKindOfPaymentViewModel(this);

        /// <summary>
        /// возвращает вид для типового меню поставщика
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            // Type 211 gets its own view; every other menu type, including a new menu, uses the
            // second view. Each read of Menu builds and loads a fresh object.
            if ((decimal?)Menu.TypeID == 211)//пенсионный фонд
                return new Applications.Views.TreeKindOfPayment();
            else
                return new Applications.Views.TreeKindOfPayment2();
        }

        /// <summary>
        /// текущее меню
        /// </summary>
        public QUARATOR.Core.NumberWrapper IdMenu { get; set; }
        /// <summary>
        /// Type of the current menu; a missing wrapper or empty value is treated as -1.
        /// </summary>
        public QUARATOR.Core.NumberWrapper TypeIdMenu { get; set; }
        /// <summary>
        /// режим работы 0-услуги и наборы услуг 1-только услуги
        /// </summary>
        public NumberWrapper WorkMode { get; set; }
        /// <summary>
        /// текущее меню
        /// </summary>
        public Business.TypeManager.RTypicalMenu Menu
        {
            get
            {
                // A missing wrapper or empty value gives -1, for example no IdMenu gives Id -1 and
                // a new, unloaded menu.
                decimal Id = (decimal)(IdMenu != null ? (IdMenu.Value != null ? IdMenu.Value : -1) : -1);
                long TypeId = (long)(TypeIdMenu != null ? (TypeIdMenu.Value != null ? TypeIdMenu.Value : -1) : -1);
                QUARATOR.Business.TypeManager.RTypicalMenu R = new Business.TypeManager.RTypicalMenu(Id, TypeId);
                // Only a real ID is loaded from storage; -1 marks the menu as new so nothing is
                // read.
                if (Id == -1)
                    R.New = true;
                else
                    R.Load();
                return R;
            }
        }
    }

}
