/*
 * Restores the values a user last entered for a report's parameters. The constructor builds one
 * empty typed value per report parameter and loads the user's stored settings for the report. It
 * then prunes stored values whose names the report no longer has, and fills each parameter with
 * its stored values joined by commas. AddSetting records a new set of values as a recent entry and
 * refreshes the parameters from it, and DynamicObject, which wraps the same values for binding, is
 * told about each refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Класс для работы с предыдущими параметрами пользователя
    /// </summary>
    public class RPrevParameters:RBaseObject
    {
        private IList<INamedValue> _paramsValues = new List<INamedValue>();
        public IList<INamedValue> ParamsValues
        {
            get
            {
                return _paramsValues;
            }
            set
            {
                _paramsValues = value;
            }
        }

        /// <summary>
        /// Created on first read around the current ParamsValues list and kept afterwards.
        /// </summary>
        private RDynamicObject _dynamicObject;
        public RDynamicObject DynamicObject
        {
            get
            {
                if (_dynamicObject == null)
                {
                    _dynamicObject = new RDynamicObject(ParamsValues);
                }
                return _dynamicObject;
            }
        }
        
        private RUserSettingBase _userSettingBase;
        public RUserSettingBase UserSettingBase
        {
            get
            {
                return _userSettingBase;
            }
        }
        public RPrevParameters(string unicName)
            : this(CydaLixReport.GetReport(unicName))
        {
        }
        public RPrevParameters(IReport report)
        {
            // Any exception during construction is shown in a message box instead of propagating,
            // which can leave UserSettingBase null; AddSetting then does nothing.
            try
            {
                NamedValue tNamedValue;
                foreach (IReportParameter P in report.Parameters)
                {
                    tNamedValue = new NamedValue();
                    tNamedValue.Name = P.Name;
                    // Each value starts as an empty collection typed by the parameter's metadata.
                    tNamedValue.Value =
                        new RValueCollection((P as RReportParameter).ParameterMetaData.ParameterType);
                    if (ParamsValues != null)
                        ParamsValues.Add(tNamedValue);
                }
                _userSettingBase = new RUserSettingBase(report.ShortName, 616, report.ID);
                _userSettingBase.Load();
                // Stored entries are pruned first and values restored after, both against the
                // parameter list built above.
                RemoveOldParam();
                ResetParmValues();
                

            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
        /// <summary>
        /// Удалить из настроек параметры, которых нет в отчете
        /// </summary>
        private void RemoveOldParam()
        {
            List<INamedValue> L;
            // For each stored entry, values whose name matches no current parameter are collected
            // and removed only after the scan, so the entry is not modified while it is being
            // enumerated.
            foreach (RUserSettingItem U in UserSettingBase.SettingCollection)
            {
                L = new List<INamedValue>();
                foreach (INamedValue N in U)
                {
                    bool tRes = false;
                    foreach (INamedValue P in ParamsValues)
                    {
                        if (P.Name == N.Name)
                        {

                            tRes = true;
                        }
                    }
                    if (!tRes)
                    {
                        L.Add(N);
                    }
                }
                foreach (INamedValue N in L)
                {
                    U.Remove(N);
                }
            }
        }
        /// <summary>
        /// Восстановить значения параметров из последних использованных
        /// </summary>
        private void ResetParmValues()
        {
            StringBuilder S;
            foreach (INamedValue p in ParamsValues)
            {
                S = new StringBuilder();
                // Joins one parameter's values across all stored entries in collection order, and
                // since AddSetting inserts at the front the newest comes first. For example,
                // entries holding A=5 and A=3 give "5,3", and a parameter with no stored value
                // gets an empty string.
                foreach (RUserSettingItem U in UserSettingBase.SettingCollection)
                {
                    foreach (INamedValue N in U)
                    {
                        if (p.Name == N.Name&&N.Value!=null)
                        {
                            if (S.Length > 0)
                                S.Append(',');
                            S.Append(N.Value);
                        }
                    }
                }
                if(p.Value!=null)
                (p.Value as RValueCollection).ValuesStr = S.ToString();
                // Raised for every parameter, even when its value did not change, so bound views
                // re-read it.
                DynamicObject.RaisePropertyChanged(p.Name);
            }
        }
        

        #region Public

        /// <summary>
        /// Добавит в типовую настройку последних использованных последние использованные параметры
        /// </summary>
        /// <param name="parameterCollection"></param>
        public void AddSetting(CydaLixParameterCollection parameterCollection)
        {
            // Nothing is recorded when construction failed before the settings were created.
            if (UserSettingBase == null)
            {
                return;
            }
            List<NamedValue> L = new List<NamedValue>();
            NamedValue N;
            foreach (CydaLixParameter P in parameterCollection)
            {
                // Each parameter's ValuesStr text is stored under the parameter name, and together
                // they form one unnamed recent entry.
                N = new NamedValue(P.Values.ValuesStr, P.Name);
                L.Add(N);
            }
            UserSettingBase.AddSetting(L);
            // Refreshing afterwards puts the just-added entry's values first in every restored
            // string.
            ResetParmValues();
        }
        #endregion Public
    }
}
