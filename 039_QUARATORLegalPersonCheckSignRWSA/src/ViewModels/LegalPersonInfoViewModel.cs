/*
 * Edits one signature-sample card of a legal entity, either loaded by card ID or created new under
 * an owner object given by owner and type IDs. The constructor reads the IDs from
 * LegalPersonInfoActivity, triggers the lazy Document getter and shows the card's first attached
 * image. Browsing or scanning replaces that attachment's bytes through SetFile and refreshes the
 * preview through GetImage. Status properties map the card's state code (0 active, 1 blocked) onto
 * radio buttons. Saving validates the form, stores the card in one provider transaction, reports
 * its ID back to the activity and then closes the window.
 */
using System;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Legal;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;
using QUARATOR.LegalPersonCheckSign.RWS.Applications.Activities;
using QUARATOR.Security.Core;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.LegalPersonCheckSign.RWS.Applications.ViewModels
{
  public class LegalPersonInfoViewModel : RBaseEditablePhaseViewModel
  {
    /// <summary>
    /// Stays -1 when the activity gives no card; zero or less means a new card.
    /// </summary>
    private decimal m_cardID;
    string m_NameFile;
    /// <summary>
    /// Taken once from the shared pool; SaveCardLegal runs its transaction on it.
    /// </summary>
    IRSaveProvider m_provider;
    bool m_NewMode;
    long m_TypeID;
    decimal m_OwnerID;

    private RLegalSignDocument _document;
    BitmapImage bmp;
    int m_state;
    /// <summary>
    /// Null until a card file is loaded, browsed or scanned; GetImage ignores a null.
    /// </summary>
    byte[] m_BodyFile;

    public LegalPersonInfoViewModel(IActivity activity)
      : base(activity)
    {
      m_provider = REnvironment.Current.SaveProviderPool.GetProvider();

      LegalPersonInfoActivity act = this.Activity as LegalPersonInfoActivity;
      // Each ID falls back to -1 when the activity is of another type or its wrapper is missing or
      // empty.
      m_cardID = act != null && act.CardID != null && act.CardID.Value.HasValue ? act.CardID.Value.Value : new decimal(-1);
      this.m_OwnerID = (act != null && act.OwnerID != null && act.OwnerID.Value.HasValue) ? act.OwnerID.Value.Value : new decimal(-1);
      this.m_TypeID = (long)((act != null && act.TypeID != null && act.TypeID.Value.HasValue) ? act.TypeID.Value.Value : new decimal(-1));
      var m = (act != null && act.NewMode != null && act.NewMode.Value.HasValue) ? act.NewMode.Value.Value : new decimal(-1);
      IsNewMode = m>0;
      // The mode follows the card ID alone: -1 or any ID of zero or less creates a card instead of
      // loading one.
      IsNewMode = m_cardID <= 0;

      bmp = new BitmapImage();
      m_BodyFile = null;

      //Инициализируем файл карточки
      // Without a card (no owner or type for a new one) the getter has shown the error, and the
      // step ends here.
      if (Document == null)
        this.Activity.Terminate();
      else if (Document.AttachedFiles.Count > 0)
      {
        // Only the first attachment is treated as the card image, and stored files are shown
        // without the resolution warning.
        m_BodyFile = Document.AttachedFiles[0].FileBodyBytes;
        m_NameFile = Document.AttachedFiles[0].Name;
        GetImage(false);
      }     

      if (IsNewMode)
      {
        this.Title = "Новая карточка образцов подписей юр. лица";
      }
      else
      {
        this.Title = "Редактирование карточки образцов подписей юр. лица";
      }
    }
    //Контроллер источника данных об изображении
    public BitmapImage ImageSourse
    {
      get { return bmp; }
    }
    /// <summary>
    /// Режим добавления новой карточки
    /// </summary>
    public bool IsNewMode
    {
      get { return m_NewMode; }
      set
      {
        m_NewMode = value;
   
       RaisePropertyChanged("IsNewMode");
      }
    }

    //Контроллер блокирования радиокнопок
    public bool IsEnableStatus
    {
      // Status buttons are locked for a new card, for which IsActive always reads true.
      get { return !IsNewMode; }
    }
    /// <summary>
    /// Контроллер блокировки карточки
    /// </summary>
    public bool IsBlocked
    {
      get
      {
        if (Document.StateCard != 1 || IsNewMode)
            return false;
        return true;
      }
      set
      {

        // Setting false changes nothing here, because unblocking goes through IsActive. Blocking
        // stamps the current time as the block date.
        if (value)
        {
          Document.StateCard =1 ;
          Document.BlockDate = DateTime.Now;
        }
        RaisePropertyChanged("IsBlocked");
      }
    }

    /// <summary>
    /// Контроллер активации карточки
    /// </summary>
    public bool IsActive
    {
      get
      {
        if (Document.StateCard != 0 && !IsNewMode)
            return false;
        return true;
      }
      set
      {
        // true writes state 0 and false writes 1; the block date is left alone.
        Document.StateCard = value ? 0 : 1;
        RaisePropertyChanged("IsActive");
      }
    }

    /// <summary>
    /// Карточка
    /// </summary>
    public RLegalSignDocument Document
    {
      get
      {
        if (_document == null)
        {
          // The card is built once and cached. An existing card loads by ID; a new one needs owner
          // and type IDs of zero or more. Otherwise the error shows and null is returned, again on
          // every access.
          if (m_cardID > 0 && !IsNewMode)
            _document = new RLegalSignDocument(m_cardID);
          else
          {
            if (m_OwnerID < 0 || m_TypeID < 0)
            {
              RGeneralException ex = new RGeneralException("Не задан родитель");
              this.ShowErrors(ex.ErrorCollection);
            }
            else
            {
              _document = new RLegalSignDocument();
              this._document.New = true;

              // A fresh card starts with no attachments, so SetFile adds the image as a new file.
              this._document.AttachedFiles.Clear();

              _document.User = (RUser)REnvironment.Current.User;

              // The owner object is resolved from the owner and type IDs by the business object
              // factory.
              _document.Owner = RBusinessObjectFactory.Current.GetObject(m_OwnerID, m_TypeID);
            }
            if (_document != null)
            {
              // Only a new card gets the ScriptState.ODDT value as a default start date, and only
              // when none is set.
              if (!_document.StartDate.HasValue)
                _document.StartDate = this.ScriptState.ODDT;
            }
          }
        }
        return _document;
      }
      set
      {
        _document = value;
        RaisePropertyChanged("Document");
      }
    }

    #region Методы

    #region Чтение и назначение
    /// <summary>
    /// Чтение файла из проводника
    /// </summary>
    public void GetNewFileOnBrowse()
    {

      // Restored after the dialog, since a file dialog can change the working directory.
      string path = System.Environment.CurrentDirectory;

      OpenFileDialog fd = new OpenFileDialog();
      fd.Title = "Выберите изображение карточки образцов подписей";
      fd.Filter = "Файлы JPEG (*.jpg) | *.jpg| Файлы BMP (*.bmp)|*.bmp";
      // Cancel yields false and changes nothing; the filter offers JPEG and BMP files.
      if (fd.ShowDialog().Value)
      {
        m_NameFile = fd.FileName;

        if (!m_NameFile.Equals(""))
        {
          // The full path becomes the attachment name, and the image is shown with the resolution
          // warning turned on.
          m_BodyFile = File.ReadAllBytes(m_NameFile);

          SetFile(m_BodyFile);
          
          GetImage(true);

        }
      }
      System.Environment.CurrentDirectory = path;

    }

    /// <summary>
    /// Загрузка изображения
    /// </summary>
    void GetImage( bool x)
    {
      if (m_BodyFile != null)
      {
        // EndInit decodes the stream, and Freeze makes the bitmap unmodifiable and usable across
        // threads.
        var ms = new MemoryStream(m_BodyFile);
        bmp = new BitmapImage();
        bmp.BeginInit();
        bmp.StreamSource = ms;
        bmp.EndInit();
        bmp.Freeze();

        //Предупреждение о низком разрешении
        if(bmp.DpiX<300 || bmp.DpiY < 300)
          if (x)
          {
            MessageBox.Show("Низкое разрешение изображения!\r\nРекомендуется загрузить изображение с разрешением не менее 300 dpi", "Внимание",MessageBoxButton.OK, MessageBoxImage.Exclamation);
          }

        RaisePropertyChanged("ImageSourse");
      }
    }


    /// <summary>
    /// Назначение в файл
    /// </summary>
    /// <param name="fileByte"></param>
    private void SetFile(byte[] fileByte)
    {
      // The card keeps one image. An existing first attachment gets new bytes and a new name in
      // place; otherwise a Base64-coded file of type 128, owned by the card, is added.
      if (Document.AttachedFiles.Count > 0)
      {
        Document.AttachedFiles[0].FileBodyBytes = fileByte;
        Document.AttachedFiles[0].Name = m_NameFile;
      }
      else
      {
        RFileObject file = new RFileObject();
        file.FileBodyBytes = fileByte;
        file.New = true;
        file.CurrentOwner = _document;
        file.TypeID = 128;
        file.Name = m_NameFile;
        file.DataCoding = RFileObject.RFileDataCoding.Base64;
        Document.AttachedFiles.Add(file);
      }
    }
    #endregion

    #region Сохранение и выход

    /// <summary>
    /// Сохранение карточки
    /// </summary>
    public void SaveCardLegal()
    {
      try
      {
        // With either date unset the lifted comparison is false, so such a card passes here and
        // then fails the completeness check below.
        if (_document.EndDate < _document.StartDate)
        {
          MessageBox.Show("Дата начала действия не может быть больше даты окончания", "Внимание", 
                          MessageBoxButton.OK, MessageBoxImage.Exclamation);
          return;
        }

        // Saving needs a name, both dates and at least one attached image.
        if (string.IsNullOrEmpty(_document.Name) || 
            !_document.StartDate.HasValue || 
            !_document.EndDate.HasValue  ||
            _document.AttachedFiles.Count<1)
        {
          MessageBox.Show("Неверно заполнена форма!\r\nВведите все данные и повторите попытку", "Внимание", 
                          MessageBoxButton.OK, MessageBoxImage.Exclamation);
          return;
        }

        try
        {
          // The save, the hand-back of the card's ID and type to the activity, and the commit
          // share one transaction. Any failure rolls back, shows the wrapped error and keeps the
          // window open.
          m_provider.BeginTransaction(this.ScriptState);
          this._document.Save(m_provider);

          LegalPersonInfoActivity activity = (LegalPersonInfoActivity)this.Activity;
          activity.ObjectID = new NumberWrapper(this._document.ID);
          activity.ObjectTypeID = new NumberWrapper(this._document.TypeID);

          m_provider.Commit();

          this.OnCloseCommand();
        }
        catch (Exception ex)
        {
          m_provider.Rollback();

          RGeneralException gex = new RGeneralException(String.Empty, ex);
          this.ShowErrors(gex.ErrorCollection);
        }
      }
      catch (RGeneralException rgex)
      {
        // Catches what escapes the checks and the inner handler, and shows the exception
        // unwrapped.
        this.ShowErrors(rgex);
      }
      catch (Exception ex)
      {
        this.ShowErrors(ex);
      }
    }


    /// <summary>
    /// Закрыть окно
    /// </summary>
    public void CancelCardLegal()
    {
      // If the user picks Yes, the save closes the window on success; on failure the window stays
      // open.
      if (_document.Changed || _document.AttachedFiles.Changed)
      {
        // Asked only when the card fields or its attachment list report a change.
        MessageBoxResult x = MessageBox.Show("Данные были изменены.\r\nСохранить?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question);

        if (x == MessageBoxResult.Yes)
        {
          SaveCardLegal();
          return;
        }

      }
      // An unchanged card or a No answer closes the window without saving.
      this.OnCloseCommand();
    }

    /// <summary>
    /// Сканирование
    /// </summary>
    private void Scan()
    {
      try
      {
        WIA.CommonDialog dialogClass = new WIA.CommonDialog();

        // The format GUID registered for .jpg under this class key tells the dialog to return the
        // scan in that format. A missing key makes GetValue fail on null and ends in the scanner
        // error.
        Microsoft.Win32.RegistryKey ck = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"CLSID\{D2923B86-15F1-46FF-A19A-DE825F919576}\SupportedExtension\.jpg");

        string FormatID = (string)ck.GetValue("FormatGUID");

        WIA.ImageFile dialog_imageFile = dialogClass.ShowAcquireImage(WIA.WiaDeviceType.ScannerDeviceType, WIA.WiaImageIntent.UnspecifiedIntent, WIA.WiaImageBias.MinimizeSize, FormatID, true, true, false);

        {
          byte[] bytes = null;

          // A null result leaves the card and the preview unchanged.
          if (dialog_imageFile != null)
          {
            object fileObj = dialog_imageFile.FileData.BinaryData;
            bytes = fileObj as byte[];

            // Scanned bytes replace the card image as a browsed file does, but without the
            // resolution warning.
            m_BodyFile = bytes;

            SetFile(m_BodyFile);

            GetImage(false);
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure, including the registry read, is shown as a scanner error.
        RGeneralException newEx = new RGeneralException("Ошибка сканера", ex);
        this.ShowErrors(newEx.ErrorCollection);
      }
    }
    #endregion

    #endregion

    /// <summary>
    /// Команда считывания новой карточки из проводника
    /// </summary>
    public ICommand NewCardFromFile
    {
      get
      {
        // Each read builds a new command around the matching method.
        return new RDelegateCommand(() =>
          {
            GetNewFileOnBrowse();
          });
      }
    }

    /// <summary>
    /// Команда сохранения карточки
    /// </summary>
    public ICommand SaveCard
    {
      get
      {
        return new RDelegateCommand(() =>
        {
          SaveCardLegal();
        });
      }
    }
    /// <summary>
    /// Команда отмены редактирования карточки
    /// </summary>
    public ICommand CanselEdit
    {
      get
      {
        return new RDelegateCommand(() =>
        {
          CancelCardLegal();
        });
      }
    }
    /// <summary>
    /// Команда сканирования карточки
    /// </summary>
    public ICommand ScanCard
    {
      get
      {
        return new RDelegateCommand(() =>
        {
            Scan();
        });
      }
    }

  }
}
