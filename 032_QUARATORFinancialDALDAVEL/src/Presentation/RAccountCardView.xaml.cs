/*
 * Code-behind for an account card view that pages through a list of account ids, showing one at a
 * time. The constructor copies the ids into a linked list. ShowAccount moves a cursor over that
 * list, checks each candidate against the N67 table with pr_checkAccountType, then hands it to
 * AccountControl for display. An account that fails is removed and the next one is tried; when
 * none remain, the last error is shown and the activity is terminated.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;
    using QUARATOR.Financial.DALDAVEL.Applications.Activities;
    using System.Data;
    using QUARATOR.Common;
    using QUARATOR.Collection;
    /// <summary>
    /// Interaction logic for RAccountCardView.xaml
    /// </summary>
    public partial class RAccountCardView : RContentControl
    {
        /// <summary>
        /// Working copy of the ids; ShowAccount removes entries that fail the check, so it can
        /// shrink to zero.
        /// </summary>
        public LinkedList<decimal> acncLst;
        private int curentIndex = -1;
         

        private LinkedListNode<decimal> first;
        private LinkedListNode<decimal> last;
        /// <summary>
        /// Cursor over acncLst that ShowAccount moves, wrapping at either end.
        /// </summary>
        private LinkedListNode<decimal> CurentNode;

        RAccountCardActivity act;

        public RAccountCardView(List<decimal> acncList,RAccountCardActivity activity)
        {
            this.InitializeComponent();         
            // Copies the ids in order, keeping duplicates, so the cursor can move both ways and
            // failed entries can be removed.
            acncLst = new LinkedList<decimal>(); 
            for (int i = 0; i < acncList.Count;i++ )
            {
                acncLst.AddLast(acncList[i]);
            }
            
            CurentNode = acncLst.First;
            first = acncLst.First;
            last = acncLst.Last;

            act = activity;
            // The empty-list check runs after the fields are assigned; at that point CurentNode,
            // first and last are all null.
            if (acncLst.Count == 0)
            {
                throw new RGeneralException("Не задан идентификатор счёта (N67ACNC)");
            }
        }


        /// <summary>
        /// next selects the move: null redisplays the current account, true goes forward, false
        /// goes back. Example with ids A, B, C: from C, true wraps to A; from A, false wraps to C.
        /// </summary>
        public void ShowAccount(bool? next)
        {
            LinkedListNode<decimal> node = null;
            while (true)
            {
                if (next==null)
                {
                    node = CurentNode;
                }
                else if (next == true)
                {
                    CurentNode = CurentNode.Next;
                    if (CurentNode == null) CurentNode = acncLst.First;
                    node = CurentNode;
                }
                else
                {
                    CurentNode = CurentNode.Previous;
                    if (CurentNode == null) CurentNode = acncLst.Last;
                    node = CurentNode;
                }
                
                // On success the account is shown, the long-action flag is cleared and the loop
                // ends; any exception from the check or the display drops this account.
                try
                {
                    pr_checkAccountType(node.Value);
                    AccountControl.ShowAccountInfo(node.Value, act);
                    act.ViewModel.IsLongAction = false;
                    break;
                }catch(Exception ee)
                {
                    if (node != null) acncLst.Remove(node);
                    // With nothing left, the last error message is shown and the activity ends;
                    // otherwise the cursor moves on, wrapping to the first entry, and the loop
                    // retries in the same direction.
                    if (acncLst.Count == 0)
                    {
                        MessageBox.Show(ee.Message);
                        act.Terminate();
                        break;
                    }
                    else
                    {
                        CurentNode = CurentNode.Next;
                        if (CurentNode == null) CurentNode = acncLst.First;
                    }
                }
            }
           
        }
        



        /// <summary>
        /// Проверка счета на запрещённый счет (связанный со сводными счетами)
        /// </summary>
        /// <param name="acnc"> айди счета</param>
        private void pr_checkAccountType(decimal acnc)
        {
            // Rejects the account by throwing RGeneralException when its owner status or ACGN is
            // null, or when the status is 106, which the messages call a summary account. Each
            // rejection first records a USER_CANCEL error in the script state. If no row is found,
            // the check passes without changing the title.
            try
            {
                string selectAmountAccount = @"SELECT N67ACCN, N67MBST, N67ACGN AS ACGN FROM N67 WHERE N67ACNC=:nACNC";
                RBaseCommand command = new RBaseCommand(selectAmountAccount);
                command.Parameters.Add("nACNC", acnc);

                // The pooled provider and the reader are disposed at the end of their using
                // blocks, including when a rejection is thrown.
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                    {
                        if (reader.Read())
                        {
                            var ACCN = reader["N67ACCN"];
                            var MBST = reader["N67MBST"];
                            var ACGN = reader["ACGN"];
                            decimal mbst = 0;
                            if (MBST != DBNull.Value) mbst = Convert.ToDecimal(MBST);
                            else
                            {
                                if (acncLst.Count > 0)
                                {
                                    act.ScriptState.AddError("USER_CANCEL", "Не удалось определить вид счета: ");
                                    throw new RGeneralException("Не удалось определить статус владельца счета");
                                }
                                else throw new Exception();
                            }
                            // Only the presence of ACGN is checked; a null value rejects the
                            // account, just as a null MBST does.
                            if (ACGN != DBNull.Value) Convert.ToDecimal(ACGN);
                            else
                            {
                                if (acncLst.Count > 0)
                                {
                                    act.ScriptState.AddError("USER_CANCEL", "Не удалось определить acgn счета: ");
                                    throw new RGeneralException("Не удалось определить код группового имени счета");
                                }
                                else throw new Exception();
                            }

                            if (mbst == 106)
                            {
                                if (acncLst.Count > 0)
                                {
                                    act.ScriptState.AddError("USER_CANCEL", "Счет является сводным, для таких счетов карточка счёта не поддержана: ");

                                    throw new RGeneralException("Счет является сводным, для таких счетов карточка счёта не поддержана");
                                }
                                else throw new Exception();
                            }
                            // The title is the current phase's description, or its name when the
                            // description is blank, followed by the account name: description Card
                            // and ACCN 123 give Card 123.
                            act.ViewModel.Title = string.Format("{0} {1}", (string.IsNullOrWhiteSpace(act.ScriptState.BankOperation.CurrentPhase.TypicalPhaseInOperation.DescriptionPhaseInOperation) ? act.ScriptState.BankOperation.CurrentPhase.Name : act.ScriptState.BankOperation.CurrentPhase.TypicalPhaseInOperation.DescriptionPhaseInOperation), ACCN);
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                // RGeneralException is rethrown so that ShowAccount drops the account; any other
                // exception, such as a database failure, is swallowed and the account is treated
                // as valid.
                throw ex;
            }
            catch (Exception)
            {
                // не найден, но пусть будет
            }
        }
       
    }
}
