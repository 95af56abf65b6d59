using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// The parameters of a typical phase. They are stored as one text: for each parameter its name,
    /// kind of value and direction bits (1 input, 2 output), all joined by the char 24 separator
    /// that the phase parameter texts use.
    /// </summary>
    public class RTypicalPhaseParametersList : ObservableCollection<ITypicalPhaseParameter>
    {
        private static readonly char Separator = Convert.ToChar(24);

        /// <summary>
        /// The parameters as stored text; empty for no parameters.
        /// </summary>
        public string DetokenizeParameters()
        {
            List<string> tokens = new List<string>();
            foreach (ITypicalPhaseParameter parameter in this)
            {
                RTypicalPhaseParameter rParameter = parameter as RTypicalPhaseParameter;
                if (rParameter != null && rParameter.Deleted)
                    continue;
                tokens.Add(parameter.Name);
                tokens.Add(parameter.Type.ToString());
                tokens.Add(((parameter.IsInput ? 1 : 0) | (parameter.IsOutput ? 2 : 0)).ToString());
            }
            return string.Join(Separator.ToString(), tokens.ToArray());
        }

        /// <summary>
        /// Replaces the parameters with the ones in the stored text.
        /// </summary>
        public void TokenizeParameters(string parameters)
        {
            Clear();
            if (string.IsNullOrEmpty(parameters))
                return;
            string[] tokens = parameters.Split(Separator);
            for (int i = 0; i + 2 < tokens.Length; i += 3)
            {
                RTypicalPhaseParameter parameter = new RTypicalPhaseParameter();
                parameter.Name = tokens[i];
                parameter.Type = (TypeOfParameter)Enum.Parse(typeof(TypeOfParameter), tokens[i + 1]);
                int direction = Convert.ToInt32(tokens[i + 2]);
                parameter.IsInput = (direction & 1) != 0;
                parameter.IsOutput = (direction & 2) != 0;
                Add(parameter);
            }
        }
    }
}
