using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Collection
{
    #region RUserCollection
    /// <summary>
    /// Generics List für <see cref="RUserCollectionItem"/>.<br></br>
    /// Inheret von <see cref="RStandardCollection"/>.<br></br>
    /// Implementiert von <see cref="IUserCollection"/>.<br></br>    
    /// </summary>
    public class RUserCollection : RStandardCollection, IUserCollection
    {
        /// <summary>
        /// Erzeugt eine Instanz von der RUserCollection anhand einer <see cref="RStandardCollection"/>.<br></br>
        /// </summary>
        /// <param name="source">von der Instanz <see cref="RStandardCollection"/>.</param>
        public RUserCollection(RStandardCollection source)
            : base(source)
        {
        }

        /// <summary>
        /// <para>
        /// Ezeugt eine leere RStandardcollection.
        /// </para>
        /// 
        /// <para>
        /// Wenn der Paramter true ist wird ein leerer Datensatz Kategorie hinzugefügt.
        /// Siehe: RStandardCollection.empty = "Bitte wählen";
        /// </para>
        /// </summary>
        /// <param name="addEmptyItem">false -ohne leerzeile | true - mit Leerzeilen</param>
        public RUserCollection(bool addEmptyItem)
            : base(addEmptyItem)
        {
        }

        /// <summary>
        /// <para>
        /// Ezeugt eine leere RStandardcollection.
        /// </para> 
        /// 
        /// <para>
        /// Wenn der erste Paramter true ist wird ein leerer Datensatz Kategorie hinzugefügt.
        /// Siehe: emptyName = "Bitte wählen";
        /// Sollte oben false sein wird der 2. Parameter ignoriert und der bestehende wird nicht geändert.
        /// </para>
        /// <para>
        /// Ist der emptyName = "" oder null wird RStandardCollection.empty = "EMPTY-LINE" eingetragen.
        /// Mit dem zweiten Parameter kann der leere Eintrag angepasst werden.
        /// </para>
        /// </summary>
        /// <param name="addEmptyItem">false -ohne leerzeile | true - mit Leerzeilen</param>
        /// <param name="emptyName">null, "" = 'EMPTY-LINE' ToString.</param>
        public RUserCollection(bool addEmptyItem, string emptyName)
            : base(addEmptyItem, emptyName)
        {
        }

        /// <summary>
        /// Erzeugt Instanzen anhand von einer IStandardCollection.<br></br>
        /// <para>Es werden die bestehenden Werte des Parameters übernommen.</para>
        /// Es werden keine neue Instanzen von IStandardItem erzeugt.
        /// </summary>
        /// <param name="source"></param>
        public RUserCollection(IStandardCollection source)
            : base(source)
        {
        }

        /// <summary>
        /// Erzeugt Instanzen anhand von einer IStandardCollection.<br></br>
        /// <para>Es werden die bestehenden Werte des Parameters übernommen.</para>
        /// Es werden keine neue Instanzen von IStandardItem erzeugt.
        /// </summary>
        /// <param name="coll"></param>
        public RUserCollection(IEnumerable<IStandardCollectionItem> coll)
            : base(coll)
        {
        }

        /// <summary>
        /// Lädt die Daten und befüllt die Collection
        /// </summary>
        /// <param name="collectionID">Ein Wert von <see cref="RUserCollectionTypes"/></param>
        /// <param name="pConnection">die DB Connection die Zugriff liefern kann</param>
        /// <param name="addEmptyItem">wenn true wird am Anfang der Collection ein leerer Datensatz in die Collection gelegt (Anfangs erscheinung im Drop-Down benutzerdefinierters Feld)</param>
        /// <param name="checkRights">Wenn True wird geprüft ob die Rechte geben wird oder nicht. Es wird die Function '[Schema].Mayi' in die Datenbank hinterlegt. Die Fucntion muss dabei an diesen Übergabeparameter "Mayi" lauten true zurückgeben. Wenn False wird diese Funktion nicht ausgfeührt.</param>
        internal RUserCollection(RUserCollectionTypes collectionID, IRSaveProvider pConnection, bool addEmptyItem,  bool checkRights = false)
            : base(addEmptyItem)
        {
            // The selected column order is the same in both variants, so the item loader can read
            // either result.
            string ab_SQL;

            // With the rights check, only rows for which INITSUBJ.MayI returns 1 for the row key
            // and the list type are kept, and the list is sorted by T81CLDS. Without it, every row
            // of the type is returned, sorted by T81CNMK, so the order of the two lists differs.
            if (checkRights)
                ab_SQL = "select T81CNMK, T81CSTK, T81CLDS, T81CSDS from T81 where T81CTYP = :nCTYP and INITSUBJ.MayI(T81CNMK,:nCTYP) = 1 order by T81CLDS";
            else
                ab_SQL = "select T81CNMK, T81CSTK, T81CLDS, T81CSDS from T81 where T81CTYP = :nCTYP order by T81CNMK";

            // The command only gathers the SQL and its parameters; the statement is run through
            // pConnection.
            RBaseCommand cmd = new RBaseCommand(ab_SQL);
            // The enum is passed as its Int32 value and bound to :nCTYP, which both SQL variants
            // use twice or once; the type itself is never put into the SQL text.
            cmd.Parameters.Add("nCTYP", (Int32)collectionID);

            // The reader is disposed after loading, even if Load throws, so the connection is not
            // left with an open cursor.
            using (IDataReader dr = pConnection.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                this.Load(dr);
            }
        }

        /// <summary>
        /// Überschreibt die Load Methode
        /// </summary>
        /// <param name="reader"></param>
        public override void Load(IDataReader reader)
        {
            // Each row read becomes one item appended in reader order, after any empty entry the
            // base constructor already added, so the "please choose" line stays first. An empty
            // result leaves only that entry, or nothing at all.
            while (reader.Read())
            {
                // A new item is created for each row, so items never share state; reading the
                // columns is left to RUserCollectionItem.Load.
                RUserCollectionItem collItem = new RUserCollectionItem();
                collItem.Load(reader);
                this.Add(collItem);
            }
        }
    }
    #endregion
}
