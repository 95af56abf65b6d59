using System;
using System.Data;
using QUARATOR.Common;
using System.Xml;
using System.IO;
namespace QUARATOR.Common
{
    /// <summary>
    /// Интерфейс для получения строчек из резултирующего набора БД                
    /// </summary>
    public interface IRDataReader : IDataReader
    {
        /// <summary>
        /// Getting data in DataTable.
        /// </summary>
        DataTable FetchInDataTable(int maxRows);

        /// <summary>
        /// Событие завершения получения набора
        /// </summary>
        event EventHandler OnFetchCompleted;

        /// <summary>
        /// Reads the column at the given zero-based ordinal. Call IsXmlType first to check whether
        /// the column holds an XML value.
        /// </summary>
        XmlReader GetXmlReader(int index);

        /// <summary>
        /// Table that defines the shape of the result set, used as a template for the columns.
        /// </summary>
        DataTable EtalonDataTable { get; }

        /// <summary>
        /// True once every row has been read.
        /// </summary>
        bool IsEOF { get; }

        /// <summary>
        /// Call this before GetClobReader.
        /// </summary>
        bool IsClob(int index);

        Stream GetClobReader(int index);

        bool IsXmlType(int index);

        Stream GetXmlTypeReader(int index);

    }
}
