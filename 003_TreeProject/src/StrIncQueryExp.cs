/*
 * Holds the strings and identifier of an expression that includes another formula, with no logic
 * of its own: the constructor creates the identifier holder, Identif reads and writes its value
 * member, and IdentifS gets or replaces the holder itself.
 */
using System;
using QUARATOR.RBase;

namespace TreeProject
{
    public class StrIncQueryExp
    {
        private string algForm;
        private string query;
        private string type;
        private RNullableInt identif;

        public StrIncQueryExp()
        {
            // Created here so that Identif can be read or written right after construction without
            // first assigning IdentifS.
            identif = new RNullableInt();
        }

        /// <summary>
        /// Retorna os valores da expressão que inclui outra fórmula
        /// </summary>
        public string AlgForm
        {
            get { return this.algForm; }
            set { this.algForm = value; }
        }

        /// <summary>
        /// Retorna a query
        /// </summary>
        public string Query
        {
            get { return this.query; }
            set { this.query = value; }
        }

        /// <summary>
        /// Retorna o tipo da expressão
        /// </summary>
        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Identificador
        /// </summary>
        public int Identif
        {
            get
            {
                // Reads the value member of whatever holder the field currently refers to, so once
                // IdentifS is assigned, this reports the newly assigned holder's value.
                return this.identif.value;
            }
            set
            {
                this.identif.value = value;
            }
        }

        public RNullableInt IdentifS
        {
            get
            {
                return this.identif;
            }
            set
            {
                this.identif = value;
            }
        }
    }
}
