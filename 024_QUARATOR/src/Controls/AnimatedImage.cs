using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;


namespace QUARATOR.Controls
{
    /// <summary>
    /// Класс отображения анимированной графики (gif)
    /// </summary>
    public class AnimatedImage : Image
    {
        /// <summary>
        /// Отбражаемый битовый образ
        /// </summary>
        private RenderTargetBitmap m_RenderBitmap;
        /// <summary>
        /// Декодер битового образа
        /// </summary>
        private BitmapDecoder m_Decoder;

        /// <summary>
        /// Свойство
        /// Текущий индекс отображаемой графики
        /// </summary>
        private static readonly DependencyProperty FrameIndexProperty;
        /// <summary>
        /// Свойство
        /// Файл с изображением
        /// </summary>
        public static readonly DependencyProperty UriSourceProperty;
        /// <summary>
        /// Свойство
        /// Все части анимации с прозрачностью
        /// </summary>
        public static readonly DependencyProperty AllFramesTransparentProperty;
        /// <summary>
        /// Свойство
        /// Горизонтальное выравнивание графического объекта анимации
        /// </summary>
        public static readonly DependencyProperty HorizontalFrameAlignmentProperty;
        /// <summary>
        /// Свойство
        /// Вертикальное выравнивание графического объекта анимации
        /// </summary>
        public static readonly DependencyProperty VerticalFrameAlignmentProperty;
        /// <summary>
        /// Свойство
        /// Бинарная часть анимированного изображения
        /// </summary>
        public static readonly DependencyProperty BinarySourceProperty;

        /// <summary>
        /// Конструктор
        /// </summary>
        public AnimatedImage()
        {
        }

        /// <summary>
        /// Статический конструктор
        /// </summary>
        static AnimatedImage()
        {
            // FrameIndex is the animation target. Each change calls ChangingFrameIndex, which
            // draws that frame while the animation runs.
            FrameIndexProperty = DependencyProperty.Register(
                "FrameIndex",
                typeof(Int32),
                typeof(AnimatedImage),
                new UIPropertyMetadata(0, ChangingFrameIndex));

            AllFramesTransparentProperty = DependencyProperty.Register(
                  "AllFramesTransparent",
                  typeof(Boolean),
                  typeof(AnimatedImage),
                  new UIPropertyMetadata(false));

            HorizontalFrameAlignmentProperty = DependencyProperty.Register(
                  "HorizontalFrameAlignment",
                  typeof(HorizontalAlignment),
                  typeof(AnimatedImage),
                  new UIPropertyMetadata(HorizontalAlignment.Left));

            VerticalFrameAlignmentProperty = DependencyProperty.Register(
                  "VerticalFrameAlignment",
                  typeof(VerticalAlignment),
                  typeof(AnimatedImage),
                  new UIPropertyMetadata(VerticalAlignment.Top));

            // Both sources are redecoded whenever they change. Setting one does not clear the
            // other property, but each change resets the shared decoder, bitmap and animation.
            UriSourceProperty = DependencyProperty.Register(
                  "UriSource",
                  typeof(Uri),
                  typeof(AnimatedImage),
                  new FrameworkPropertyMetadata((Uri)null,
                        FrameworkPropertyMetadataOptions.AffectsMeasure |
                        FrameworkPropertyMetadataOptions.AffectsRender,
                        new PropertyChangedCallback(OnUriSourceChanged)));

            BinarySourceProperty = DependencyProperty.Register(
                  "BinarySource",
                  typeof(object),
                  typeof(AnimatedImage),
                  new FrameworkPropertyMetadata((object)null,
                        FrameworkPropertyMetadataOptions.AffectsMeasure |
                        FrameworkPropertyMetadataOptions.AffectsRender,
                        new PropertyChangedCallback(OnBinarySourceChanged)));

            DefaultStyleKeyProperty.OverrideMetadata(
                  typeof(AnimatedImage),
                  new FrameworkPropertyMetadata(typeof(AnimatedImage)));

        }

        /// <summary>
        /// Ссылка на текущий кадр анимации
        /// </summary>
        private int FrameIndex
        {
            get { return (int)GetValue(FrameIndexProperty); }
            set { SetValue(FrameIndexProperty, value); }
        }

        /// <summary>
        /// Свойство
        /// Отбражать все кадры анимации с прозрачностью
        /// </summary>
        public bool AllFramesTransparent
        {
            get { return (bool)GetValue(AllFramesTransparentProperty); }
            set { SetValue(AllFramesTransparentProperty, value); }
        }

        /// <summary>
        /// Свойство
        /// Вертикальное выравнивание кадра анимации
        /// </summary>
        public VerticalAlignment VerticalFrameAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalFrameAlignmentProperty); }
            set { SetValue(VerticalFrameAlignmentProperty, value); }
        }

        /// <summary>
        /// Свойство
        /// Горизонтальное выравнивание кадра анимации
        /// </summary>
        public HorizontalAlignment HorizontalFrameAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalFrameAlignmentProperty); }
            set { SetValue(HorizontalFrameAlignmentProperty, value); }
        }

        /// <summary>
        /// Свойство
        /// URI изображения
        /// </summary>
        public Uri UriSource
        {
            get { return (Uri)GetValue(UriSourceProperty); }
            set { SetValue(UriSourceProperty, value); }
        }

        /// <summary>
        /// Свойство
        /// Бинарная часть анимированного изображения
        /// </summary>
        public object BinarySource
        {
            get { return GetValue(BinarySourceProperty); }
            set { SetValue(BinarySourceProperty, value); }
        }

        /// <summary>
        /// Свойство
        /// URI изображения
        /// </summary>
        protected virtual void OnUriSourceChanged(
              DependencyPropertyChangedEventArgs e)
        {
            //Очищаем кэш анимации
            ClearAnimation();

            // A null or non-Uri value leaves the control cleared with no Source. PrepareAnimation
            // still runs, and its null check on the bitmap makes it do nothing.
            if (e.NewValue is Uri)
            {
                //Если такой ключ есть
                Uri _uri = e.NewValue as Uri;
                if (_uri != null)
                {
                    //Создаем парсер графики
                    m_Decoder = BitmapDecoder.Create(_uri, BitmapCreateOptions.PreservePixelFormat,
                          BitmapCacheOption.Default);

                    // The canvas takes the pixel size of the first frame at 96 DPI. Later frames are drawn
                    // into it and are offset only when alignment is not Left or Top.
                    if (m_Decoder.Frames.Count > 0)
                    {
                        //Берем первый фрэйм графики
                        BitmapFrame current = m_Decoder.Frames[0];

                        //Создаем холст для отображения графики с размерами первого фрэйма и 
                        //параметрами графики по умолчанию
                        m_RenderBitmap = new RenderTargetBitmap(current.PixelWidth,
                              current.PixelHeight, 96, 96,
                              PixelFormats.Default);

                        //Устанавливаем ссылку на кадры анимации
                        FrameIndex = m_Decoder.Frames.Count - 1;

                        //Если графика статическая рисуем первый фрэйм
                        if (m_Decoder.Frames.Count == 1)
                        {
                            // A single frame is drawn once here. With more frames the index starts
                            // at the last frame, and the animation draws from frame 0.
                            DrawIndex(0);
                        }
                    }
                    //Устанавливаем холст как источник графического объекта
                    Source = m_RenderBitmap;
                }
            }
            //Если объект изображения является анамированным, то запускаем анимацию
            PrepareAnimation();
        }

        /// <summary>
        /// Свойство
        /// Бинарная часть анимированного изображения
        /// </summary>
        protected virtual void OnBinarySourceChanged(
              DependencyPropertyChangedEventArgs e)
        {
            //Очищаем кэш анимации
            ClearAnimation();

            // Only a byte[] is decoded. Any other object assigned to BinarySource leaves the image
            // empty.
            if (e.NewValue is byte[])
            {
                //Если такой ключ есть
                byte[] _binaryData = (byte[])e.NewValue;
                if (_binaryData != null)
                {
                    //Создаем поток для бинарных данных
                    MemoryStream _memorystream = new MemoryStream(_binaryData);

                    //Создаем парсер графики
                    m_Decoder = BitmapDecoder.Create(_memorystream, BitmapCreateOptions.PreservePixelFormat,
                          BitmapCacheOption.Default);

                    // As in the Uri path, the canvas is fixed at 96 DPI, so the canvas size
                    // in device units equals the first frame's pixel size.
                    if (m_Decoder.Frames.Count > 0)
                    {
                        //Берем первый фрэйм графики
                        BitmapFrame current = m_Decoder.Frames[0];

                        //Создаем холст для отображения графики с размерами первого фрэйма и 
                        //параметрами графики по умолчанию
                        m_RenderBitmap = new RenderTargetBitmap(current.PixelWidth,
                              current.PixelHeight, 96, 96,
                              PixelFormats.Default);

                        //Устанавливаем ссылку на кадры анимации
                        FrameIndex = m_Decoder.Frames.Count - 1;

                        //Если графика статическая рисуем первый фрэйм
                        if (m_Decoder.Frames.Count == 1)
                        {
                            DrawIndex(0);
                        }
                    }
                    //Устанавливаем холст как источник графического объекта
                    Source = m_RenderBitmap;
                }
            }
            //Если объект изображения является анамированным, то запускаем анимацию
            PrepareAnimation();
        }

        /// <summary>
        /// Процедура рисования текущего кадра анимированного объекта
        /// </summary>
        private void DrawIndex(Int32 index)
        {
            // Frames are skipped while a running animation's control is hidden or has zero size.
            // The single frame of a still image always draws, since IsAnimationWorking is false
            // then.
            if (!IsAnimationWorking || (IsAnimationWorking && IsVisible && ActualHeight > 0 && ActualWidth > 0))
            {
                //Создаем слой графического объекта
                DrawingVisual drawingVisual = new DrawingVisual();

                //Открываем контекст на рисование
                DrawingContext drawingContext = drawingVisual.RenderOpen();

                // The drawing context is always closed, even if a frame index or draw throws,
                // because Render may only be given a visual whose context is closed.
                try
                {
                    //Берем касдр графики по указанному индексу
                    BitmapFrame current = m_Decoder.Frames[index];

                    //Если все кадры отображены с прозрачностью, то очищаем холст
                    //или это первый кадр
                    if (AllFramesTransparent || index == 0)
                    {
                        // Without a clear, each frame is painted over the earlier ones, which
                        // suits frames that hold only the changed region. Frame 0 always starts
                        // from a blank canvas.
                        m_RenderBitmap.Clear();
                    }

                    Int32 HorizontalAlignmentOffset = 0;
                    Int32 VerticalAlignmentOffset = 0;

                    //Если графика в не в левом выравнивании, то рассчитываем смещение по горизонтали
                    if (HorizontalFrameAlignment != HorizontalAlignment.Left)
                    {
                        // Any setting other than Left, such as Center or Stretch, aligns the frame
                        // to the right edge. Example: a 100-pixel canvas and a 40-pixel frame give
                        // an offset of 60.
                        HorizontalAlignmentOffset = m_RenderBitmap.PixelWidth - current.PixelWidth;
                    }

                    //Если графика в не в верхнем выравнивании, то рассчитываем смещение по вертикали
                    if (VerticalFrameAlignment != VerticalAlignment.Top)
                    {
                        VerticalAlignmentOffset = m_RenderBitmap.PixelHeight - current.PixelHeight;
                    }

                    //Отображаем кадр анимированного объекта
                    drawingContext.DrawImage(current,
                        new Rect(HorizontalAlignmentOffset, VerticalAlignmentOffset, current.PixelWidth, current.PixelHeight));
                }
                finally
                {
                    //Закрываем контекст отображения
                    drawingContext.Close();
                }
                //Отображаем слой на холсте
                m_RenderBitmap.Render(drawingVisual);
            }
        }

        /// <summary>
        /// Анимация кадров графического объекта,
        /// если он анимированый
        /// </summary>
        private Int32Animation Animation { get; set; }

        /// <summary>
        /// Признак, что анимация работает
        /// </summary>
        public bool IsAnimationWorking { get; set; }

        /// <summary>
        /// Процедура очистки анимации
        /// </summary>
        private void ClearAnimation()
        {
            //Признак что анимация закрыта
            IsAnimationWorking = false;
            //Если анимация активна
            if (Animation != null)
            {
                //Отключаем привязку для свойства с индексом фрэйма
                BeginAnimation(FrameIndexProperty, null);
                //Отключаем таймер анимации
                Animation = null;
            }
            //Очищаем источник отображения объекта
            Source = null;
            //Очищаем битовые образы
            m_RenderBitmap = null;
            // The decoder is dropped together with the bitmap, so PrepareAnimation only reads
            // Frames after a decode has set both.
            m_Decoder = null;
        }

        /// <summary>
        /// Процедура запуска анимации кадров
        /// </summary>
        private void PrepareAnimation()
        {
            //Если холст запущен и кадров больше 1, значит анимация возможна
            if (m_RenderBitmap != null && m_Decoder.Frames.Count > 1)
            {
                //Определяем число кадров анимации
                var frameCount = m_Decoder.Frames.Count;
                //Устанавливаем время кадра анимации, по умолчанию 10 кадров в секунду
                Duration duration = new Duration(new TimeSpan(0, 0, 0, frameCount / 10,
                      (Int32)((frameCount / 10.0 - frameCount / 10) * 1000)));
                //Создаем анимацию
                Animation = new Int32Animation(0, frameCount - 1, duration);
                //Устанавливаем режим повторения анимации
                Animation.RepeatBehavior = RepeatBehavior.Forever;
                //Замораживаем анимацию в ее текущем состоянии
                Animation.Freeze();
                //Признак что анимация заработала
                IsAnimationWorking = true;
                //Запускаем анимацию
                BeginAnimation(FrameIndexProperty, Animation);
            }
        }


        /// <summary>
        /// Процедура доступа к объекту,
        /// вызывающему анимацию и
        /// условия запуска анимации
        /// </summary>
        private static void ChangingFrameIndex(DependencyObject dp,
              DependencyPropertyChangedEventArgs e)
        {
            AnimatedImage image = dp as AnimatedImage;
            // Index changes are ignored when no animation runs, such as the initial set to Count -
            // 1 during loading.
            if (image == null || !image.IsAnimationWorking)
                return;
            Int32 imageIndex = (Int32)e.NewValue;
            image.DrawIndex(imageIndex);
        }

        /// <summary>
        /// Событие изменения
        /// URI изображения
        /// </summary>
        private static void OnUriSourceChanged(DependencyObject dp,
              DependencyPropertyChangedEventArgs e)
        {
            AnimatedImage image = (AnimatedImage)dp;
            image.OnUriSourceChanged(e);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Событие изменения
        /// bitmap'а в бинарном виде
        /// </summary>
        private static void OnBinarySourceChanged(DependencyObject dp,
              DependencyPropertyChangedEventArgs e)
        {
            AnimatedImage image = (AnimatedImage)dp;
            image.OnBinarySourceChanged(e);
        }
    }
}
