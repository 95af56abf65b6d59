/*
 * Finds the holder of a card from a typed-in card UID and an external system name, and enables OK
 * only once a holder with a positive ID is found. The lookup runs lazily inside the CardHolder
 * getter. It goes from UID to certificate, from the certificate's owner to the card, and from the
 * card's ClientID to the client. Setting UID drops the cached holder, so the next read looks it up
 * again.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    class RReadingCardIdViewModel : RBaseEditablePhaseViewModel
    {
        #region Переменные

        /// <summary>
        /// Together with sExternalSystemName, this is the lookup key used by the CardHolder getter.
        /// </summary>
        private string sUID;
        private string sExternalSystemName;
        private ICard objCard;
        private IClient objCardHolder;
        private bool bIsOkEnabled;

        #endregion

        #region Конструкторы

        public RReadingCardIdViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
        }

        #endregion

        #region Свойства доступа к данным

        /// <summary>
        /// Уникальный идентификатор карты
        /// </summary>
        public string UID
        {
            get { return sUID; }
            set
            {
                sUID = value;
                // Goes through the CardHolder setter, which also raises change notifications for
                // CardHolder and IsOkEnabled, so bound views query the new UID.
                CardHolder = null;
                RaisePropertyChanged(() => UID);
            }
        }

        /// <summary>
        /// Внешняя система
        /// </summary>
        public string ExternalSystemName
        {
            get { return sExternalSystemName; }
            set
            {
                // Does not reset the cached holder, so it must be set before UID for a new lookup
                // to use it.
                sExternalSystemName = value;
                RaisePropertyChanged(() => ExternalSystemName);
            }
        }

        /// <summary>
        /// Карта клиента
        /// </summary>
        public ICard Card
        {
            get { return objCard; }
            private set
            {
                objCard = value;
                RaisePropertyChanged(() => Card);
            }
        }

        /// <summary>
        /// Владелец карты
        /// </summary>
        public IClient CardHolder
        {
            get
            {
                // A lookup happens only when nothing is cached and UID is non-empty; any result,
                // including the fallback client, is cached until UID changes again.
                if (objCardHolder == null && !string.IsNullOrEmpty(UID))
                    using (var tr = REnvironment.Current.SaveProviderPool.GetProvider())
                    lock (tr)
                    {
                        try
                        {
                            var certificate = RCertificate.GetCertificate(UID, ExternalSystemName, tr);
                            Card = RBusinessObjectFactory.Current.GetObject(certificate.Owner) as ICard;
                            // An owner that is not a card is turned into an RGeneralException and
                            // handled by the first catch below.
                            if (Card == null) throw new RGeneralException("TEXT", @"Карта не является владельцем сертификата " + certificate.ID);
                            objCardHolder = RBusinessObjectFactory.Current.GetObject(Card.ClientID, typeof(IClient)) as IClient;
                        }
                        catch (RGeneralException ex)
                        {
                            // After a failure, Card is null and the holder is a newly created
                            // client object, not null, so the lookup is not retried.
                            objCardHolder = RBusinessObjectFactory.Current.CreateObject<IClient>();
                            Card = null;
                            ShowMessageWindow(ex.ErrorCollection.Text, @"Поиск клиента по карте", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Warning);
                        }
                        catch (Exception ex)
                        {
                            // Any other exception is wrapped so its text can be shown through the
                            // same error-collection path.
                            var ex_rgenerl = new RGeneralException(ex.ToString());
                            objCardHolder = RBusinessObjectFactory.Current.CreateObject<IClient>();
                            Card = null;
                            ShowMessageWindow(ex_rgenerl.ErrorCollection.Text, @"Поиск клиента по карте", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Warning);
                        }
                        finally { RaisePropertyChanged(() => IsOkEnabled); }
                    }
                return objCardHolder;
            }
            set
            {
                objCardHolder = value;
                RaisePropertyChanged(() => CardHolder);
                RaisePropertyChanged(() => IsOkEnabled);
            }
        }

        /// <summary>
        /// Активность функции 'OK'
        /// </summary>
        public bool IsOkEnabled
        {
            get
            {
                // Reading CardHolder here can trigger the lookup; OK is enabled only for a holder
                // whose ID is above zero.
                if (CardHolder != null && CardHolder.ID > 0)
                    bIsOkEnabled = true;
                else bIsOkEnabled = false;
                return bIsOkEnabled;
            }
            private set
            {
                bIsOkEnabled = value;
                RaisePropertyChanged(() => IsOkEnabled);
            }
        }

        #endregion
    }
}
