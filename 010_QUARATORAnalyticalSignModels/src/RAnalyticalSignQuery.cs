/*
 * Persists a named and described SQL query text for an analytical sign and turns the query's
 * result into a list of value pairs. Values runs the query each time it is read and copies columns
 * A and B of every row into AnalyticalSignValue objects. Changing Query also notifies Values, so
 * bound views read it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Common;

namespace QUARATOR.AnalyticalSign.Models
{
    [RSavedProcedure("ANALYTICAL_SIGN.SaveAnalyticalSignQuery", ThisOnly = true)]
    [RSavedClassProperty("p_F93LQID", "p_F93LQID", "ID")]
    [RSavedClassProperty("F93LQNM", "p_F93LQNM", "Name")]
    [RLoadProcedure("ANALYTICAL_SIGN.GetAlalyticalSignQuery")]
    public class RAnalyticalSignQuery : RObject
    {
        #region поля

        private string m_Description;
        private string m_Query;
        private List<AnalyticalSignValue> colValues;

        #endregion

        #region Конструкторы

        public RAnalyticalSignQuery() : base() { }
        public RAnalyticalSignQuery(decimal id)
            : this()
        {
            ID = id;
        }

        #endregion

        #region Свойства

        [RSavedProperty("F93LQDS", "p_F93LQDS")]
        public string Description
        {
            get
            {
                CheckLoad();
                return m_Description;
            }
            set
            {
                m_Description = value;
                NotifyPropertyChanged("Description");
            }
        }

        [RSavedProperty("F93LQTX", "p_F93LQTX")]
        public string Query
        {
            get
            {
                CheckLoad();
                return m_Query;
            }
            set
            {
                m_Query = value;
                NotifyPropertyChanged("Query");
                NotifyPropertyChanged("Values");
            }
        }

        public List<AnalyticalSignValue> Values
        {
            get
            {
                // A new list is built and the query is executed on every read, which costs a
                // database round trip each time. A list assigned through the setter is replaced on
                // the next read.
                colValues = new List<AnalyticalSignValue>();
                LoadValues();
                return colValues;

            }
            set
            {
                colValues = value;
                NotifyPropertyChanged("Values");
            }
        }

        #endregion

        #region Методы

        private void LoadValues()
        {
            try
            {
                using (QUARATOR.Common.IRSaveProvider objProv = REnvironment.Current.SaveProviderPool.GetProvider())
                {

                    // A null or empty Query returns an empty list without executing anything. A
                    // provider is still taken from the pool before this check.
                    if (Query != null && Query.Length > 0)
                    {
                        RBaseCommand objCommand = new RBaseCommand(Query);
                        using (QUARATOR.Common.IRDataReader objRdr = (QUARATOR.Common.IRDataReader)objProv.ExecuteReader(objCommand.SQL, objCommand.Parameters))
                        {
                            while (objRdr.Read())
                            {
                                // The result must have columns named A and B. Convert.ToString
                                // turns a DBNull into an empty string.
                                colValues.Add(new AnalyticalSignValue(Convert.ToString(objRdr["A"]), Convert.ToString(objRdr["B"])));
                            }
                        }

                    }

                }
            }
            catch
            {
                // Any failure, including a bad query or a missing column, shows a message box and
                // returns whatever rows were read before it. A partial list can therefore come
                // back.
                MessageBox.Show("Невозможно считать значения. Проверьте запрос на наличие ошибок");
            }
        }

        #endregion

    }
}
