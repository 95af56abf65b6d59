/*
 * Shows one signature-sample card read-only. The constructor loads the card by ID from
 * PreviewLegalSignActivity, decodes its first attachment into the bitmap exposed as ImageSourse,
 * and sets a status text from the card's dates and state against the environment's operational
 * date. Zoom and rotate commands then act on that image: zoom moves CurrVal within its bounds, and
 * rotation decodes the stored bytes again with a new quarter-turn.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.LegalPersonCheckSign.RWS.Applications.Activities;
using QUARATOR.Security.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using System.Windows.Media.Imaging;

using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.LegalPersonCheckSign.RWS.Applications.ViewModels
{
  class PreviewLegalSignViewModel : RBaseViewModel
  {
    private decimal m_cardID;

    private double _currval;
    private double _maxval;
    private double _minval;
    private RLegalSignDocument _document;
    BitmapImage bmp;
    byte[] m_BodyFile;
    private string _textCard;
    private Brush _textColor;


    public PreviewLegalSignViewModel(IActivity activity)
      : base(activity)
    {
      PreviewLegalSignActivity act = this.Activity as PreviewLegalSignActivity;
      m_cardID = act != null && act.CardID != null && act.CardID.Value.HasValue ? act.CardID.Value.Value : new decimal(-1);

      bmp = new BitmapImage();
      m_BodyFile = null;

      // Zoom starts at 1, and CurrVal accepts only values strictly between 0.1 and 3.
      _currval = 1;
      _minval = 0.1;
      _maxval = 3;

      // Validity is judged against the environment's operational date, not the clock.
      DateTime d = QUARATOR.Common.REnvironment.Current.OperDate;

      this.Title = "Просмотр карточки образцов подписей " + (Document != null && Document.Owner != null ? Document.Owner.Name : string.Empty);

      if (Document != null)
      {
        //Иницализируем файл карточки
        if (Document.AttachedFiles.Count > 0)
        {
          m_BodyFile = Document.AttachedFiles[0].FileBodyBytes;
          GetImage();
        }

        // Status checks run in order and the first match wins: no file, not yet in force, expired,
        // cancelled, otherwise valid. A card within its period with state 0 reads as valid.
        if (Document.AttachedFiles.Count < 1)
        {
          _textCard = "Карточка отсутствует";
          return;
        }

        // Dates are nullable, so an unset date fails its comparison and the check falls through to
        // the next one.
        if (Document.StartDate > d)
        {
          _textCard = string.Format("Карточка еще не вступила в силу, период действия: с {0:d.M.yyyy} по {1:d.M.yyyy}",
                          Document.StartDate, Document.EndDate);
          return;
        }

        if (Document.EndDate < d)
        {
          _textCard = string.Format("Карточка утратила силу, период действия: с {0:d.M.yyyy} по {1:d.M.yyyy}",
                                   Document.StartDate, Document.EndDate);
          return;
        }
        if (Document.StateCard == 1)
        {
          _textCard = string.Format("Карточка отменена с {0:d.M.yyyy}",Document.BlockDate);
          return;
        }

        _textCard = string.Format("Карточка действительна с {0:d.M.yyyy} по {1:d.M.yyyy}", 
                                  Document.StartDate,_document.EndDate);
      }
      else
        _textCard = "Карточка отсутствует";

    }

    public double CurrVal
    {
      get { return _currval; }
      set
      {
        // A value outside the range, or equal to a bound, is dropped and the old zoom kept; the
        // change is still raised, so bindings re-read the kept value.
        if (value > _minval && value < _maxval)
          _currval = value;
        RaisePropertyChanged("CurrVal");
      }
    }
    public double MinVal
    {
      get { return _minval; }
    }
    public double MaxVal
    {
      get { return _maxval; }
    }

    //Контроллер источника данных об изображении
    public BitmapImage ImageSourse
    {
      get { return bmp; }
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
          // A negative ID, including the -1 default, means no card, and each access checks again.
          // Any other ID loads the card once and caches it.
          if (m_cardID<0)
          {
            _document = null;
          }
          else
          {
            _document = new RLegalSignDocument(m_cardID);
          }
        }
        return _document;
      }
    }

    public string TextCard
    {
      get { return _textCard; }
    }

    public Brush TextColor
    {
      get { return _textColor; }
    }

    #region Методы

    #region Обработка изображения
    /// <summary>
    /// Загрузка изображения
    /// </summary>
    void GetImage()
    {
      if (m_BodyFile != null)
      {
        var ms = new MemoryStream(m_BodyFile);
        bmp = new BitmapImage();
        bmp.BeginInit();
        bmp.StreamSource = ms;
        bmp.EndInit();
        // Freezing makes this bitmap unmodifiable, so Rotate builds a new one instead of changing
        // it.
        bmp.Freeze();

        RaisePropertyChanged("ImageSourse");
      }
    }
    /// <summary>
    /// Изменение внешнего вида изображения
    /// </summary>
    /// <param name="x">Параметр изменения (0-увеличение, 1-уменьшение)</param>
    void ChangeZoom(object x)
    {
      // The parameter is parsed as an integer from its text. 0 zooms in by 0.1, any other number
      // zooms out, and non-numeric text makes int.Parse throw.
      if (int.Parse(String.Format("{0}", x)) == 0)
      {
        // Steps go through the CurrVal setter, so a step that would leave the open range 0.1 to 3
        // is dropped.
        CurrVal = CurrVal + 0.1;
      }
      else
      {
        CurrVal = CurrVal - 0.1;
      }


    }

    /// <summary>
    /// Поворот изображания
    /// </summary>
    /// <param name="x">Левый(-) или правый(+)</param>
    void Rotate(object x)
    {
      // Without image bytes there is nothing to decode again, so rotation does nothing.
      if (m_BodyFile != null)
      {
        int cont = int.Parse(String.Format("{0}", x));

        Rotation r = bmp.Rotation;

        // A positive parameter steps forward through 0, 90, 180 and 270 and back to 0. Zero or a
        // negative number steps backward, so from 90 it goes to 0.
        if (r == Rotation.Rotate0)
        {
          r = (cont > 0) ? Rotation.Rotate90 : Rotation.Rotate270;
        }
        else if (r == Rotation.Rotate90)
        {
          r = (cont > 0) ? Rotation.Rotate180 : Rotation.Rotate0;
        }
        else if (r == Rotation.Rotate180)
        {
          r = (cont > 0) ? Rotation.Rotate270 : Rotation.Rotate90;
        }
        else if (r == Rotation.Rotate270)
        {
          r = (cont > 0) ? Rotation.Rotate0 : Rotation.Rotate180;
        }

        // Rotation can only be set during initialisation, so the image is decoded again from the
        // stored bytes with the new angle.
        var ms = new MemoryStream(m_BodyFile);
        bmp = new BitmapImage();
        bmp.BeginInit();
        bmp.StreamSource = ms;
        bmp.Rotation = r;
        bmp.EndInit();

        RaisePropertyChanged("ImageSourse");
      }
    }
    #endregion

    /// <summary>
    /// Команды изменения внешнего вида изображения 
    /// </summary>
    public ICommand Change
    {
      get
      {
        return new RDelegateCommand(x =>
        {
          ChangeZoom(x);
        });
      }
    }


    /// <summary>
    /// Команда поворота изображения
    /// </summary>
    public ICommand RotateImage
    {
      get
      {
        return new RDelegateCommand(x =>
          {
            Rotate(x);
          });
      }
    }
    #endregion


  }


}
