/*
 * Keeps a process-wide cache of user settings and a collection type for them.
 * UserSettingPull.GetSetting returns the cached setting that matches name, type and saved id. If
 * none matches, it creates one, caches it and starts its Load on a background thread. SaveSetting
 * later writes every cached setting in a single transaction. UserSettingCollection.setDefault
 * clears the default flag on items with other names whenever it marks one.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Report
{
    #region коллекиции

    public class UserSettingCollection : ObservableCollectionWithViewFactory<RUserSettingItem>
    {
        public void setDefault(RUserSettingItem item)
        {
            // The flag is toggled, so calling this twice on the same item unmarks it. Other items
            // are cleared only when the flag ends up true, and items sharing item's Name keep
            // their flag.
            item.Default = !item.Default; 
            if(item.Default)
            foreach (RUserSettingItem otherItem in this)
            {
                if (otherItem.Name != item.Name)
                {
                    otherItem.Default = false;
                }
            }
        }

        
    }

    #endregion
    #region пул
    public static class UserSettingPull
    {
        private static List<RUserSettingBase> SettingList = new List<RUserSettingBase>();

        public static RUserSettingBase GetSetting(string unicName,decimal tupeId=10,decimal savedId = -1)
        {
            RUserSettingBase settig = null;
            foreach(RUserSettingBase item in SettingList)
            {
                // Lookup is a linear scan on all three keys, so a request that differs only in
                // savedId creates a separate cache entry.
                if(item.UnicName == unicName && item.SavedTypeID == tupeId && item.SavedID == savedId)
                {
                    settig =  item;
                    REnvironment.Current.Protocol.PutDebugMessage(String.Format("В кэше найдена настройка unicName={0} typeId={1} savedId={2}", unicName, tupeId, savedId));
                    break;
                }
            }
            if (settig == null)
            {
                // The autocomplete type gets RUserSettingForAutoCmplit, whose constructor takes
                // only the name. Every other type gets RUserSettingBase with the type and savedId
                // as well.
                if (tupeId == (int)CurrentType.RAutoComplete)
                {
                    settig = new RUserSettingForAutoCmplit(unicName);
                    
                }
                else
                {
                    settig = new RUserSettingBase(unicName, tupeId, savedId);
               }

                SettingList.Add(settig);
                // The setting is cached and returned before its Load finishes, so callers may read
                // it while loading is still running on the new thread.
                System.Threading.Thread t = new System.Threading.Thread(settig.Load);
                t.Start();
                return settig; 
            }
            return settig;
            
        }

        /// <summary>
        /// Сохранить все настройки
        /// </summary>
        /// <param name="script">состояние скрипта из которого идет запрос на сохранение</param>
        public static void SaveSetting(QUARATOR.Core.OperationEngine.IScriptState script)
        {
            if (SettingList.Count > 0)
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        try
                        {
                            provider.BeginTransaction(script);

                            foreach (RUserSettingBase item in SettingList)
                            {
                                // _needToSave is forced to true, so every cached setting is
                                // written whether or not it changed.
                                item._needToSave = true;
                                item.Save(provider);
                                
                            }
                            provider.Commit();
                        }
                        catch (Exception)
                        {
                            // Any exception rolls back the whole batch and is not rethrown. The
                            // method returns normally with none of the settings committed.
                            if (provider.IsTransactionActive)
                                provider.Rollback();
                       
                        }
                    }
                }
               
            }
        }
    }
    #endregion
}
