/*
 * Generates and tests the PL block behind the wiring constructor of a typical operation document.
 * RFinItemTree.MadePlTree gathers the variables used by the document's financing items, accounts
 * and sums, and builds a main TreeExec procedure. Helper procedures that generation adds to
 * _procList are spliced in at the $Procedurs; placeholder. SetFinansicalVariable then rewrites
 * bind variables into FFF getter calls. Test initializes a server context, sends parameters, runs
 * the block through a ref-cursor service and maps the returned rows back to financing items.
 * TypeHavingAccountList is a separate static cache of id/name pairs read from the database.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Business.ObjectManager;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;
using QUARATOR.Core;
using System.Text.RegularExpressions;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Internal.Service;
using System.Data;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;
using RTypicalOperationDocument = QUARATOR.Business.Financial.RTypicalOperationDocument;
using System.Windows.Controls;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Business.TypeManager.Report;
using System.Xml;
using QUARATOR.BankTopology;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Фабрика работы со списком пар наблюдателей и недбюджетников
    /// </summary>
    public static class TypeHavingAccountList
    {
        /// <summary>
        /// Shared by all callers. It is created by the static constructor and afterwards only
        /// cleared and refilled in place by Reload.
        /// </summary>
        private static List<CutObject> cutObjects;
        /// <summary>
        /// коллекция словарей
        /// </summary>
        public static List<CutObject> ObjectList
        {
            get { return TypeHavingAccountList.cutObjects; }
            private set { TypeHavingAccountList.cutObjects = value; }
        }
        /// <summary>
        /// Проверка существует ли объект с таким именем.
        /// </summary>
        /// <param name="Name">имя объекта</param>
        /// <param name="ID">За исключением объекта с заданным идентификатором</param>
        /// <returns>true - если объект существует</returns>
        public static bool ExistName(string Name, decimal ID)
        {
            foreach (CutObject cutObject in ObjectList)
            {
                if (ID <= 0)
                {
                    if ( cutObject.Name == Name)
                        return true;
                }
                else
                    if (cutObject.ID != ID && cutObject.Name == Name)
                        return true;
            }
            return false;
        }
        /// <summary>
        /// Проверка существует ли объект с таким идентификатором.
        /// </summary>
        /// <param name="ID">идентификатор</param>
        /// <returns>true - если объект существует</returns>
        public static bool ExistId(decimal ID)
        {
            foreach (CutObject cutObject in ObjectList)
            {
                if (cutObject.ID == ID)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Метод получения имени объекта
        /// </summary>
        /// <param name="ID">идентификатор объекта</param>
        /// <returns>имя</returns>
        public static string GetName(decimal ID)
        {
            foreach (CutObject cutObject in ObjectList)
            {
                if (cutObject.ID == ID)
                    return cutObject.Name;
            }
            return "";
        }
        /// <summary>
        /// Метод получения идентификатора объекта
        /// </summary>
        /// <param name="Name">имя объекта</param>
        /// <returns>уникальный идентификатор</returns>
        public static decimal GetID(string Name)
        {
            foreach (CutObject cutObject in ObjectList)
            {
                if (cutObject.Name == Name)
                    return cutObject.ID;
            }
            return -1;
        }
      
        /// <summary>
        /// Метод получения объекта по идентификатору.
        /// Доступ через локальное поле только на чтение
        /// </summary>
        /// <param name="ID">уникальный идентификатор объекта</param>
        /// <returns>объект</returns>
        public static CutObject GetByID(decimal ID)
        {
            foreach (CutObject cutObject in ObjectList)
            {
                if (cutObject.ID == ID)
                    return cutObject;
            }
            return null;
        }
        /// <summary>
        /// Метод получения объекта по имени.
        /// Доступ через локальное поле только на чтение
        /// </summary>
        /// <param name="Name">имя объекта</param>
        /// <returns>объект</returns>
        public static CutObject GetByName(string Name)
        {
            foreach (CutObject cutObject in ObjectList)
            {
                if (cutObject.Name == Name)
                    return cutObject;
            }
            return null;
        }
        /// <summary>
        /// Runs once, on first use of the type, so the first access to any member issues the
        /// database query. A failure here surfaces as a TypeInitializationException.
        /// </summary>
        static TypeHavingAccountList()
        {
            ObjectList = new List<CutObject>();
            Reload();
        }
        /// <summary>
        /// Перезагрузка словарей
        /// </summary>
        public static void Reload()
        {
            // Selects distinct id/name pairs from a join of two tables, skipping rows with a null
            // name. No parameters are bound.
            string SQLCommand = @"SELECT DISTINCT P01TPID ,P01NAME FROM N66,P01 WHERE P01.P01TPID=N66MBST AND P01.P01NAME IS NOT NULL ";
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RBaseCommand command = new RBaseCommand(SQLCommand);
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    CutObject cutObject;
                    // The list is cleared only after the reader has opened, so a failure getting a
                    // provider or running the query leaves the old entries in place. The blank
                    // entry always precedes the rows read.
                    ObjectList.Clear();
                    ObjectList.Add(new CutObject() {  Name = String.Empty });
                    while (reader.Read())
                    {
                        cutObject = new CutObject();
                        VirtLoad(reader, cutObject);
                        ObjectList.Add(cutObject);
                    }
                }
            }
        }
        /// <summary>
        /// A DBNull column leaves the corresponding property at its default value.
        /// </summary>
        private static void VirtLoad(IDataReader reader, CutObject obj)
        {
            object value = reader["P01TPID"];
            if (!Object.ReferenceEquals(value, DBNull.Value))
                obj.ID =  Convert.ToDecimal(value);

            value = reader["P01NAME"];
            if (!Object.ReferenceEquals(value, DBNull.Value))
                obj.Name = value.ToString();
        }
    }
 
    public class RFinItemTree : RConditionTree
    {
        /// <summary>
        /// Package prefix used in the Add_Wire_Table call emitted by GetPlValue.
        /// </summary>
        private const string PackageName = "FinancialShema";

        /// <summary>
        /// Declarations for the main TreeExec procedure. $Procedurs; is the placeholder that
        /// MadePlTree replaces with the text of every collected helper procedure, so it must stay
        /// in this block.
        /// </summary>
        private const string _varBlock = @" 
w  DEFUCHDOC ;--Проводка
 --определение счета по дебету
dm NUMBER;--метод
ds Varchar(100);--объект владелец счета
dt NUMBER;--тип
da NUMBER;--гр имя
dn Varchar(100);--номер
 --определение счета по кредиту
cm NUMBER;
cs Varchar(100);
ct NUMBER;
ca NUMBER;
cn Varchar(100);
 --определение счета курсовой разницы
fm NUMBER;
fs Varchar(100);
ft NUMBER;
fa NUMBER;
fn Varchar(100);
Naz Varchar(3000);--назначение
SNaz Varchar(3000);--назначение сводного учета
Econ Varchar(3000);--эконом содержание
pr Varchar(32000);--протокол
$Procedurs;";
        #region internal protocol
        private RTypicalOperationDocument _operDoc;
        public RTypicalOperationDocument OperDocument
        {
            get { return _operDoc; }
        }
        TestTreeInit _init;
        /// <summary>
        /// Created on first access and then reused, so the date it sends to the context is the time
        /// of the first test, not of later ones.
        /// </summary>
        internal TestTreeInit Init
        {
            get
            {
                if (_init == null)
                {
                    _init = new TestTreeInit(OperDocument);
                }
                return _init;
            }
        }
        Regex regBegin = new Regex(@"BEGIN\s*");
        Regex regEnd = new Regex(@"END;\s*--\*usingVars=(.*)");
        /// <summary>
        /// Matches an object-reference call whose first argument is a number. MakeAccountProcedure
        /// replaces each match through ReplaceAcc, using that number as a definition ID.
        /// </summary>
        Regex reg = new Regex(@"ConditionTree.ADD_OBJECT_REF_ARR\((\d+),\s*\d+,\s*ConditionTree.CONDITION_TREE_REZALT\);");
        /// <summary>
        /// Extra OUT parameters added to every account procedure header. The assignments produced
        /// by ReplaceAcc target exactly these five names.
        /// </summary>
        string _addProcParam = @"m OUT NUMBER,s OUT Varchar,t OUT NUMBER,a OUT NUMBER,n OUT Varchar,";
        /// <summary>
        /// Maps bind names to variables and is rebuilt by each MadePlTree run. PrepareVars,
        /// GetAnyPurpouse and MakeAccountProcedure read it, so it must exist before any helper
        /// procedure is generated.
        /// </summary>
        Dictionary<string, IVariableDescription> _usingVariablesBindNames;
        /// <summary>
        /// When true, MadePlTree returns the block before bind variables are rewritten. The test
        /// error paths reset it to false.
        /// </summary>
        private bool _madePLTreeFortest;

        /// <summary>
        /// Helper procedures collected during one MadePlTree run. Its current count also numbers
        /// new procedure names.
        /// </summary>
        List<RWireTreeProcedure> _procList = new List<RWireTreeProcedure>();



        #endregion
         #region конструктор
        public RFinItemTree(RTypicalOperationDocument operDoc,
                object model,
                decimal id, bool isNew, ICollection<IVariableDescription> availableVariables,
                int? maxObjectCount, int minObjectCount)
                : base(model, id, isNew, availableVariables, maxObjectCount, minObjectCount, FunctionTags.Financial)
        {
            _operDoc = operDoc;
        }
        /// <summary>
        /// OperDocument stays null with this constructor. GetUsingVariables, GetPlValue and Test
        /// all read it, so they need a tree built with the other constructor.
        /// </summary>
        public RFinItemTree(XmlNode xml, bool isNew, ICollection<IBDObjectReference> availableObjects)
            : base(xml, isNew, availableObjects)
        {
        }

        #endregion
        #region внутренние методы
        /// <summary>
        /// Получает список используемый  переменных для языка
        /// </summary>
        /// <param name="language">язык</param>
        /// <returns>список используемый  переменных</returns>
        public override ICollection<IVariableDescription> GetUsingVariables(LanguagesOfScript language)
        {
            // Starts from the base tree's variables. It then adds those of the trees on each used
            // financing item, every account condition tree, and each sum's currency and formula
            // trees. Distinct removes repeats using the variables' own equality.
            List<IVariableDescription> usingVariables = new List<IVariableDescription>();
            usingVariables.AddRange(base.GetUsingVariables(language));
            RFinancingItem fin_item;
            foreach (IBDObjectReference o in this.UsedObjects)
            {
                fin_item = o as RFinancingItem;
                if (fin_item != null)
                {
                    AddTreeUsedVariables(language, usingVariables, fin_item.AssignmentTree);
                    AddTreeUsedVariables(language, usingVariables, fin_item.EconAssignmentTree);
                    AddTreeUsedVariables(language, usingVariables, fin_item.SvodAssignmentTree);

                    AddTreeUsedVariables(language, usingVariables, fin_item.CreditNationalTree);
                    AddTreeUsedVariables(language, usingVariables, fin_item.CreditValutTree);
                    AddTreeUsedVariables(language, usingVariables, fin_item.DebitNationalTree);
                    AddTreeUsedVariables(language, usingVariables, fin_item.CreditNationalTree);

                    RFinAccount deb = fin_item.DebAccount;
                    RFinAccount cr = fin_item.CrAccount;

                }
            }

            foreach (RFinAccount acc in OperDocument.AccountCollection)
            {
                AddTreeUsedVariables(language, usingVariables, acc.ConditionTree);
            }
            foreach (RFinSumm summ in OperDocument.SummCollection)
            {
                AddTreeUsedVariables(language, usingVariables, summ.CurrencyTree);
                AddTreeUsedVariables(language, usingVariables, summ.FormulTree);

            }
           
            return usingVariables.Distinct().Select(a => a).ToList();

        }

        private static void AddTreeUsedVariables(LanguagesOfScript language, List<IVariableDescription> usingVariables, RTreeProvider treeProv)
        {
            // A null provider, or a provider without a tree, contributes nothing.
            if (treeProv != null && treeProv.ConditionTree != null)
                AddTreeUsedVariables(language, usingVariables, treeProv.ConditionTree);
        }

        private static void AddTreeUsedVariables(LanguagesOfScript language, List<IVariableDescription> usingVariables, IConditionTree itree)
        {
            // Trees that are not RConditionTree are skipped without error.
            RConditionTree tree = itree as RConditionTree;
            if (tree != null)
                usingVariables.AddRange(tree.GetUsingVariables(language));
        }
        #endregion
        #region внутренности PL блоков
		/// <summary>
        /// Получение блока для работы  конструктора проводки
        /// </summary>
        /// <returns>строка</returns>
        public override String MadePlTree()
        {
            // Bind names must exist before any procedure text is made, because GetAnyPurpouse and
            // MakeAccountProcedure pass them to the nested generators.
            ICollection<IVariableDescription> usingVariables = GetUsingVariables(LanguagesOfScript.PL);
            this._usingVariablesBindNames = this.MadeBindNames(usingVariables);
            // Clearing here keeps procedures from a previous run out of this block and restarts
            // the numbering of generated names at zero.
            _procList.Clear();
            string rez;
            lock (_usingVariablesBindNames)
            {
                StringBuilder bl = new StringBuilder(500);
                bl.AppendLine("DECLARE");
                // MakeProcedure returns the declaration part in element 0 and the executable part
                // in element 1. _varBlock supplies the declarations that hold the placeholder.
                List<String> methodText = MakeProcedure("TreeExec",
                       "Главное дерево", _varBlock, "", _usingVariablesBindNames);
                bl.AppendLine(methodText[0]);
                bl.AppendLine("BEGIN");
                bl.AppendLine(methodText[1]);
                bl.AppendLine("END;");
                RConditionTree.ApendUsingVars(_usingVariablesBindNames, bl);
                
                rez = bl.ToString();
            }
            // Each collected procedure text is written on its own line, and the result replaces
            // the $Procedurs; placeholder. Entries with empty text add only a blank line.
            StringBuilder proced = new StringBuilder(100);
            proced.AppendLine();
            foreach (RWireTreeProcedure  p in _procList)
            {
                proced.AppendFormat("{0}\n",p.Procedure);
            }
            rez = rez.Replace("$Procedurs;", proced.ToString());
                
            if (_madePLTreeFortest)
                return rez;
            // Normal path: bind references in the block become getter calls, using the bind names
            // built above.
            return SetFinansicalVariable(rez, _usingVariablesBindNames);
        }
		 /// <summary>
        /// Метод выделяет блоки переменные в блоке PL и меняет их местами[для передачи переменных как необходимо при вызове в PL]
        /// </summary>
        /// <param name="rez">PL блок конструктора проводки</param>
        /// <param name="usingVariablesBindNames">список используемых  переменных</param>
        /// <returns>PL блок конструктора проводки</returns>
        internal static string SetFinansicalVariable(string rez, Dictionary<string, IVariableDescription> usingVariablesBindNames)
        {
            // Only the text before the last '--*using' marker is rewritten, and the tail is
            // appended unchanged. Without a marker the whole block is rewritten.
            int ind = rez.LastIndexOf("--*using");
            if (ind == -1)
                ind = rez.Length;
            string body = rez.Substring(0, ind);
            string end = rez.Substring(ind);
            string replace, name, dbName;
            foreach (KeyValuePair<string, IVariableDescription> pair in usingVariablesBindNames)
            {
                // Variables whose runtime type is RFinSumm keep their bind form.
                name = pair.Value.GetType().Name;
                if (name == "RFinSumm") continue;
                // A number domain maps to N and a string domain to S; anything else maps to D.
                if (pair.Value.Domain.IsNumber)
                    replace = "N";
                else if (pair.Value.Domain.IsString)
                    replace = "S";
                else
                    replace = "D";
                // Example: a number variable named Rate bound as B1 turns every ':B1' in the body
                // into FFF.GetN('Rate'). The replacement is returned from an evaluator, so the
                // text is inserted literally and a '$' is not read as a group reference.
                dbName = String.Format("FFF.Get{0}('{1}')", replace, pair.Value.Name);
                // Only whole bind names are replaced, so a bind name that is a prefix of another
                // (B1 and B10) does not rewrite part of the longer one.
                body = Regex.Replace(body, ":" + Regex.Escape(pair.Key) + @"(?!\w)", m => dbName);
            }
            return body + end;
        }


        #region Внутренности организации внутренних процедур конструктора проводки

        /// <summary>
        /// Делает часть  PL блока, отвечающего  за  выполнение   в конструкторе проводки
        /// </summary>
        protected override void GetPlValue(StringBuilder rez, RObjectNode objectNode)
        {
            // Emits text only for the financing item whose ID equals the node's object ID, and
            // returns after the first such item. A node with no matching item adds nothing.
            foreach (RFinancingItem ci  in OperDocument.FinItemCollection)
            {

                if (ci.ID == objectNode.ObjectID)
                {
                    rez.AppendLine("--================================= проводка "+ci.Name+ "====================================-");
                    rez.AppendLine("-- назначение  проводки");
                    // Each purpose call either reuses or generates a helper and yields an
                    // assignment to Naz, SNaz or Econ. The DEFUCHDOC call below reads those
                    // variables, so these lines must come first.
                    rez.AppendLine(GetAnyPurpouse(this,ci.AssignmentTree, "GetWirePurpouse", "-- назначение  проводки ", "Naz", ci.Name));
                    rez.AppendLine("-- назначение  сводного учета проводки ");
                    rez.AppendLine(GetAnyPurpouse(this,ci.SvodAssignmentTree, "GetSvodWirePurpouse", "-- назначение сводного учета проводки ", "SNaz", ci.Name));
                    rez.AppendLine("-- Экономическое содержание проводки");
                    rez.AppendLine(GetAnyPurpouse(this,ci.EconAssignmentTree, "GetEconWirePurpouse", "-- Экономическое содержание проводки", "Econ", ci.Name));
                    rez.AppendLine();
                    rez.AppendLine("--===создание проводки и добавление ее в массив ");
					// {0} is the document ID. String values are wrapped in quotes, literal null
					// fills the unused positions, and {44} is a line break. The argument order
					// must match DEFUCHDOC's parameter order.
					rez.AppendFormat("w:= DEFUCHDOC({0},'{1}' ,'{2}' ,'{3}' ,'{4}' ,Naz  ,Econ ,{5} ,'{6}' ,'{7}' ,{8} ,'{9}' ,'{10}' ,{11} ,{12},{13} ,{14}  ,{15},{16} ,{17} ,{18} ,{19},SNaz,{20},{21},{22},{23},{24},{25},{26},{27},{28},{29},{30},{31},{32},{33},{34},{35},{36},{37},{38},{39},{40},{41},{42},{43});{44}",
                        OperDocument.ID,ci.DebitAccount, ci.CreditAccount, ci.DebitSummType, ci.CreditSummType, 
                       "null", ci.DifferenceSummType, ci.DocumentFlags, "null" , ci.RateAccountGroupName, 
                       ci.RateMinusAccountGroupName,"null", ci.DocumentNumber,"null", "null" , "null", "null", "null", "null", "null", "null"
                         ,"null", "null", "null", "null", "null", "null", "null", "null", "null", "null", "null", "null", "null", "null",
                         "null", "null", "null", "null", "null", "null", "null", "null", "null", Environment.NewLine);
                   
                    // Passes the wiring just built, w, to the package's Add_Wire_Table together
                    // with the package's R_W.
                    rez.AppendLine(String.Format("{0}.Add_Wire_Table(w,{0}.R_W);", PackageName));
                    rez.AppendLine("--==============================================================================================-");
                    rez.AppendLine();
                    rez.ToString();
                    return;
                }
            }
        }
        private string GetAnyPurpouse(RFinItemTree rWireTree, RTreeProvider treeProvider,
            string procNam, string  descr,string var, string wireName)
        {
            // GetProcedure is consulted first; when it finds an entry, only that entry's call text
            // is returned.
            RWireTreeProcedure procedure = GetProcedure(treeProvider,procNam);
            if (procedure == null)
            {
                if (treeProvider != null && treeProvider.ConditionTree != null)
                {
                    // Names are numbered by the current list size, so that names stay distinct
                    // within one run. For example, the name is GetWirePurpouse3 when three
                    // procedures are already collected.
                    string name = procNam + rWireTree._procList.Count;
                    RConditionTree treeProvVal = treeProvider.ConditionTree as RConditionTree;
                    ICollection<IVariableDescription> usingVariables = treeProvVal.GetUsingVariables(LanguagesOfScript.PL);
                    // The helper is generated with the shared bind names so that its variable
                    // references line up with the main block.
                    List<string> result = treeProvVal.MakeProcedure(name, descr +" "+wireName , "", "", rWireTree._usingVariablesBindNames);
                    string activString = result[0];

                    // Case-insensitive match of the string-result call. Its first argument becomes
                    // the function's return value.
                    Regex rRegexC = new Regex(@"CONDITIONTREE.ADD_STRING_ARR\((.*),REZ\);", RegexOptions.IgnoreCase);
                    if (!String.IsNullOrEmpty(activString))
                    {
                        // The procedure is turned into a function only when the root's first
                        // branch is a function node. In that case its header gains RETURN
                        // Varchar2, the result call becomes a Return, and the call assigns var
                        // from element 1 of the generated text.
                        if (((RConditionNode)treeProvVal.RootNode).IfNodes.Count > 0
                            && (((RConditionNode)treeProvVal.RootNode).IfNodes[0] as RFunctionNode) != null)
                            {

                                string usVars = String.Empty;
                                string retType = String.Empty;

                                rWireTree.PrepareVars(ref activString, ref usVars, ref retType, usingVariables);
                                activString = Regex.Replace(activString, @"PROCEDURE(\s*\w+\s*(\([\w, ]*\)){0,1})", 
                                    "FUNCTION$1 RETURN Varchar2 ");
                                activString = rRegexC.Replace(activString, 
                                    "Return  $1;");
                   
                                procedure = new RWireTreeProcedure(treeProvider,
                                        activString, name,
                                        var + ":="+result[1]);
                            }
                        else
                            procedure = new RWireTreeProcedure(treeProvider,
                               "", name,
                               var + ":=''" + ";");

                        if (procedure != null)
                            rWireTree._procList.Add(procedure);

                    }
                }
            }
            if (procedure != null)
                return procedure.Сall;

            // With no tree at all an empty assignment is returned; for var Naz this is Naz:='';.
            return var + ":=''" + ";";
        }
        /// <summary>
        /// Определение повторяющихся процедур дерева счетов
        /// </summary>
        /// <param name="wireAccount"></param>
        /// <returns></returns>
        private string GetDebetCredit(RFinAccount wireAccount)
        {
            RWireTreeProcedure act = null;
            String pl = string.Empty, usVars = string.Empty;
            String procParam = string.Empty;
            // _currentAccount must be set before MakeAccountProcedure runs, because ReplaceAcc
            // reads definitions from this field rather than from the account argument.
            _currentAccount = wireAccount;
            RFinAccount rez = null;
            if (_currentAccount != null)
            {
                lock (rez = _currentAccount )
                    act = MakeAccountProcedure(ref pl, ref usVars, ref procParam, _currentAccount);
            }
            // Returns the call text prefixed with a space, or an empty string when there is no
            // account or no procedure.
            if (act != null)
                return " " + act.Сall;
            return String.Empty;
        }
        RFinAccount _currentAccount;
        private RWireTreeProcedure MakeAccountProcedure(ref string pl, ref string usVars, ref string procParam, RFinAccount account)
        {
            // The name contains "Account", as these procedures do.
            RWireTreeProcedure procedure = GetProcedure(account.ConditionTree, "Account");

            if (procedure == null)
            {
                // Numbered like the purpose helpers; for example, Account2 when two procedures
                // precede it.
                string name = "Account"  + this._procList.Count;
                RConditionTree treeProvVal = account.ConditionTree as RConditionTree;
                ICollection<IVariableDescription> usingVariables = treeProvVal.GetUsingVariables(LanguagesOfScript.PL);
                // _addProcParam adds the five OUT parameters to the generated header.
                List<string> result = treeProvVal.MakeProcedure(name, "-- определение счета " + account.Name, "", this._addProcParam, _usingVariablesBindNames);
                pl = result[0];
                if (pl != null)
                {
                    // Turns bind variables that this tree uses into parameters and collects them
                    // as call arguments.
                    PrepareVars(ref pl, ref usVars, ref procParam, usingVariables);
                    MatchEvaluator accExam = new MatchEvaluator(ReplaceAcc);
                    // Each object-reference call becomes assignments of the fields of the matching
                    // account definition.
                    pl = reg.Replace(pl, accExam);

                    // The call passes the collected bind variables and then the five credit
                    // variables from _varBlock as OUT arguments. usVars ends with a comma, which
                    // separates it from cm.
                    procedure = new RWireTreeProcedure(account, pl, name, name + "(" + usVars + "cm,cs,ct,ca,cn);");
                    this._procList.Add(procedure);


                }
            }
            return procedure;
        }
        /// <summary>
        /// Удаление лишних переменных из процедур
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="usVars"></param>
        /// <param name="procParam"></param>
        /// <param name="innerUsingVars"></param>

        private void PrepareVars(ref string pl, ref string usVars, ref string procParam, ICollection<IVariableDescription> innerUsingVars)
        {
            Match end = regEnd.Match(pl);
            bool isInner;
            string type;

            // Each bind name whose variable also appears in innerUsingVars (compared by Name)
            // makes three changes. ':name,' is added to the call arguments, 'name Type,' is added
            // to the parameter list, and the colon is stripped from the procedure text so the
            // reference points to the parameter.
            foreach (String nam in this._usingVariablesBindNames.Keys)
            {
                IVariableDescription usVar = _usingVariablesBindNames[nam];
                isInner = false;
                foreach (IVariableDescription инст in innerUsingVars)
                {
                    if (инст.Name == usVar.Name)
                    {
                        isInner = true;
                        break;
                    }
                }
                if (isInner)
                {
                    usVars += ":" + nam + ',';
                    // Varchar by default. A date domain overrides a number domain because it is
                    // checked last.
                    type = " Varchar";
                    if (usVar.Domain.IsNumber)
                        type=" Number";
                    if (usVar.Domain.IsDate)
                        type=" Date";
                    procParam += nam + " " + type + ',';
                    // The lookahead requires a non-word character after the name, so replacing :B1
                    // does not touch :B10.
                    pl = Regex.Replace(pl, ":" + nam + @"(?=\W)", nam);
                }
            }
            procParam.TrimEnd(',');
            usVars.TrimEnd(',');
        }
        private string ReplaceAcc(Match match)
        {
            // Group 1 is the definition ID. If _currentAccount has no definition with that ID, the
            // whole call is removed.
            int id = Convert.ToInt32(match.Groups[1].Value);
            RDefinitionOfAccount def = _currentAccount.DefinitionOfAccountCollection.FindByID(id);
            if (def == null)
                return String.Empty;
            // The object sign and account number are quoted, while the other three values are
            // inserted as they are.
            string rez = String.Format(@"m:={0};s:='{1}';t:={2};a:={3};n:='{4}';", 
                 def.Metod, def.ObjectIdSign, def.ObjectType, def.ACGN, def.AccountNum);
            return rez;
        }
        private RWireTreeProcedure GetProcedure(object obj, string name)
        {
            

            // Returns the first collected entry whose name contains the given text and that Equals
            // the given object. A null object always yields null.
            foreach (RWireTreeProcedure by in _procList)
            {
                if (by.Name.Contains( name) && obj != null && by.Equals(obj))
                    return by;
            }
            return null;
        }
        #endregion


        #endregion
        #region тест
        DataTable _testResult;
        /// <summary>
        /// Тестовая выборка
        /// </summary>
        public DataTable TestResult
        {
            get { return _testResult; }
        }
        /// <summary>
        /// тестовый вызов
        /// </summary>
        /// <param name="test">тестовые значения</param>
        /// <returns>коллекция удовлетворяющих условию</returns>
        public override List<RObject> Test(RTestValues test)
        {
            List<RObject> rez = new List<RObject>();
            LanguagesOfScript language = LanguagesOfScript.PL;
            ICollection<IVariableDescription> usingVariables = GetUsingVariables(language);
            string autoValues;
            // SerialazeFin returns the variable values as text and reports unfilled variables in
            // autoValues. Any unfilled variable stops the test with a message and an empty list.
            string pl = test.SerialazeFin(usingVariables, out autoValues, language);
            if (!String.IsNullOrEmpty(autoValues))
            {
                MessageBox.Show(@"Не заполнены переменные 
" + autoValues);
                return rez;
            }
            try
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        // The steps run in this order: the context is initialized, then the
                        // parameters are set, and only then is the block built and executed.
                        Init.Execute();
                        TestTreeSetParam setParam = new TestTreeSetParam(pl + ";GROUP_CURRRATE,2,03");
                        setParam.Execute();
                        // The block is generated anew on each test, so it reflects the current
                        // tree and document.
                        string plTree = this.MadePlTree();
                        TestWireTreeService service = new TestWireTreeService(plTree);


                        using (IRDataReader reader = service.GetDataReader(provider))
                        {
                            _testResult = reader.FetchInDataTable(32000);
                            int documentNumber;
                            RFinancingItem item;
                            // Each row's DNUM is looked up among the document's financing items by
                            // document number, and the result is added to the list. That list is
                            // then passed with the root node to ShowTested.
                            foreach (DataRow row in _testResult.Rows)
                            {
                                documentNumber = Convert.ToInt32(row["DNUM"]);
                                item = this.OperDocument.FinItemCollection.FindByDocumentNumber(documentNumber);
                                rez.Add(item);

                            }
                            RConditionTree.ShowTested(rez, (RConditionNode)RootNode);
                        }
                    }
                    catch (Exception exx)
                    {
                        // A failure while building or executing logs the PL block and the variable
                        // values and shows a message. Execution then continues to the change
                        // notification for TestResult.
                        this._madePLTreeFortest = false;
                        REnvironment.Current.Protocol.PutDebugMessage(String.Format(" PL блок\n  {0}\n значения переменных=>  {1}", this.PLSQLBlock, pl));
                        REnvironment.Current.ShowExceptionMessage(String.Format("Ошибка формирования дерева см. протокол"), exx);


                    }
                    RaisePropertyChanged(() => TestResult);
                }
            }
            catch (Exception ex)
            {
                // Failures outside the inner block, such as failing to obtain a provider, end
                // here, and the list collected so far is returned.
                this._madePLTreeFortest = false;
                REnvironment.Current.ShowExceptionMessage(String.Format("Ошибка  открытия соединения с сервером"), ex);
            }
            return rez;
        }

        #region вспомогательный класс для выполнения МакТри теста конструктота проводок
        /// <summary>
        /// Вспомогательный класс для выполнения МакТри теста конструктота проводок
        /// </summary>
        private class RWireTreeProcedure
        {
            #region Конструктор
            /// <summary>
            /// Holds one generated helper. Its text goes into the declaration placeholder, and its
            /// call text goes into the body where it is used.
            /// </summary>
            internal RWireTreeProcedure(RBaseViewObject treeObj, string procText, string procName,
                string call)
            {
                _treeObject = treeObj;
                _procedure = procText;
                _name = procName;
                _call = call;
            }
            #endregion

            #region Параметры
            string _name;
            public string Name
            {
                get
                {
                    return _name;
                }
            }

            string _call;
            public string Сall
            {
                get
                {
                    return _call;
                }
            }
            RBaseViewObject _treeObject;
            public RBaseViewObject TreeObject
            {
                get
                {
                    return _treeObject;
                }
            }

            string _procedure;
            public string Procedure
            {
                get
                {
                    return _procedure;
                }
            }
            #endregion

        }
        #endregion

        #endregion 
    }
    /// <summary>
    /// вспомогательный служебный класс для  инициализации контекста, в нем выполняется
    /// присвоение значений, что нужны для работы методов
    /// </summary>
    [RServiceName("FFF.INIT_CONTEXT" , AutoAddErrorParam = false)]
    internal class TestTreeInit : RExecServiceAdapter
    {
        /// <summary>
        /// Sends the document's ID and a date to the context call. The owning document must be set,
        /// because IDTP reads its ID.
        /// </summary>
        RTypicalOperationDocument _operDoc;
        [RServiceProperty("PIDTP", OutDbType = DbParameterType.Number)]
        public decimal IDTP
        {
            get
            {
                return _operDoc.ID;
            }
        }
        [RServiceProperty("PODDT", OutDbType = DbParameterType.DateTime)]
        public DateTime Date
        {
            get
            {
                return this._date;
            }
        }

        /// <summary>
        /// Captured once at construction, not on each Execute.
        /// </summary>
        DateTime _date = DateTime.Now;
        public TestTreeInit(RTypicalOperationDocument operDoc)
        {
            _operDoc = operDoc;
        }

    }
    /// <summary>
    /// Sends one text parameter, which Test builds from the serialized variable values followed by
    /// a fixed suffix.
    /// </summary>
    [RServiceName("financialshema.Set_Param",AutoAddErrorParam = true)] 
    internal class TestTreeSetParam : RExecServiceAdapter
    {
        string _param;
        [RServiceProperty("Param", OutDbType = DbParameterType.Text)]
        public string Param
        {
            get { return _param; }
        }
        public TestTreeSetParam(string param)
        {
            this._param = param;
        }

    }
    /// <summary>
    /// Runs the generated PL block passed as ConditionTreeString and reads the returned rows in
    /// sequence. Test expects a DNUM column in them.
    /// </summary>
    [RReadCollection("financialshema.TreeExecuteRefCursor",Method=RReadMethod.Sequence)] 
    internal class TestWireTreeService : RCollectionServiceAdapter
    {
         string _conditionTreeString;
          [RServiceProperty("ConditionTreeString", OutDbType = DbParameterType.String)]
        public string ConditionTreeString
        {
            get { return _conditionTreeString; }
        }
          public TestWireTreeService(string conditionTreeString)
        {
            this._conditionTreeString = conditionTreeString;
        }
    }
}
namespace QUARATOR.Financial.OperationDocuments
{
/// <summary>
/// Condition tree that uses the base PL generation and then rewrites bind variables into getter
/// calls, the same way RFinItemTree does.
/// </summary>
public class RDopTree : RConditionTree
    {
        public RDopTree(XmlNode node, bool isNEw) : base(node, isNEw) { }

        public RDopTree(Object model, decimal id, bool isNew, ICollection<IVariableDescription> availableVariables, int? maxObjectCount, int minObjectCount)
            : base(model, id, isNew, availableVariables, maxObjectCount, minObjectCount, FunctionTags.Financial) { }
        public override String MadePlTree()
        {
            string plBlock = base.MadePlTree();
            ICollection<IVariableDescription> usingVariables = GetUsingVariables(LanguagesOfScript.PL);
            // Bind names are rebuilt here from this tree's own using variables and used only for
            // the rewrite.
            Dictionary<string, IVariableDescription> _usingVariablesBindNames = this.MadeBindNames(usingVariables);
            plBlock = RFinItemTree.SetFinansicalVariable(plBlock, _usingVariablesBindNames);

            return plBlock;
        }

      
    }
}
