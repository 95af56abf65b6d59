/*
 * Converts a client id into a photo image when the parameter is "foto" in any letter case; any
 * other parameter, or a null or DBNull value, yields null. The image comes from a database
 * function returning a blob, which is read in chunks into a memory stream and decoded into a
 * frozen BitmapImage. Every result, including null from an empty or failed load, is cached per id
 * for the converter's lifetime, so each id reaches the database at most once per instance.
 * ConvertBack returns null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using QUARATOR.Business.Client;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.Business.Client.Converter
{
    public class HistoricalClientConverter : IValueConverter
    {
        private Dictionary<Decimal, BitmapSource> m_Fotos;

        /// <summary>
        /// This value is passed as the first argument of the blob query and can be changed through
        /// CodeFoto. Changing it does not clear Fotos, so ids already cached keep their earlier
        /// images.
        /// </summary>
        private int _codeFoto = 121;

        /// <summary>
        /// Шаблон кода фотографии
        /// </summary>
        public int CodeFoto
        {
            get
            {
                return _codeFoto;
            }
            set
            {
                _codeFoto = value;
            }
        }

        private Dictionary<Decimal, BitmapSource> Fotos
        {
            get
            {
                if (m_Fotos == null)
                {
                    m_Fotos = new Dictionary<Decimal, BitmapSource>();
                }

                return m_Fotos;
            }
        }

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            Object result = null;

            String param = parameter as String;

            if (String.IsNullOrEmpty(param))
            {
                param = String.Empty;
            }
            else
            {
                param = param.ToUpper();
            }

            // A null or DBNull value clears the parameter, so the photo branch is skipped and null
            // is returned without attempting a decimal conversion.
            if (value == null || value == DBNull.Value)
            {
                param = String.Empty;
            }

            if (param == "FOTO")
            {
                Decimal objID = System.Convert.ToDecimal(value);

                BitmapSource image = null;

                if (!Fotos.TryGetValue(objID, out image))
                {
                    try
                    {
                        // Exceptions are logged to the environment protocol and swallowed. The
                        // image then stays null, and that null is cached below, so the id is not
                        // queried again.
                        image = GetFotoString(objID, CodeFoto);

                    }
                    catch (Exception ex)
                    {
                        Common.REnvironment.Current.Protocol.PutExceptionMessage(ex);
                    }

                    Fotos.Add(objID, image);
                }

                result = image;
            }

            return result;
        }

        public Object ConvertBack(Object value, Type targetTypes, Object parameter, CultureInfo culture)
        {
            return null;
        }

        private BitmapSource GetFotoString(Decimal clid, Int32 codFoto)
        {
            BitmapSource src = null;

            // get the blob from db
            String strSQL = "select REGISTR.Get_BLOB_Info(:codFoto, 8, :nClient) from dual";

            RBaseCommand cmd = new RBaseCommand(strSQL);
            cmd.Parameters.Add("nClient", clid);
            cmd.Parameters.Add("codFoto", codFoto);

            using (Common.IRSaveProvider Connection = Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IDataReader DataReader = Connection.ExecuteReader(cmd.SQL
                    , cmd.Parameters))
                {
                    // When no row comes back or the column is DB null, src stays null.
                    if (DataReader.Read() && !DataReader.IsDBNull(0))
                    {
                        MemoryStream stream = null;

                        int bufferSize = System.Convert.ToInt32(1000);
                        byte[] outByte = new byte[bufferSize];

                        long retval = 1;
                        long startIndex = 0;

                        // GetBytes is called with an advancing offset in 1000-byte chunks until it
                        // returns 0. For example, a 2500-byte blob is read as 1000, 1000 and 500,
                        // and then 0 ends the loop.
                        while (retval > 0)
                        {
                            retval = DataReader.GetBytes(0, startIndex, outByte, 0, bufferSize);

                            if (retval > 0)
                            {
                                if (stream == null)
                                {
                                    stream = new MemoryStream();
                                }

                                stream.Write(outByte, 0, System.Convert.ToInt32(retval));
                                startIndex = startIndex + retval;
                            }
                        }

                        if (stream != null && stream.Length > 0)
                        {
                            // The stream is rewound before decoding. OnLoad makes EndInit read the
                            // whole stream, and Freeze makes the bitmap usable from threads other
                            // than the one that created it.
                            stream.Position = 0;

                            BitmapImage bmp = new BitmapImage();
                            bmp.BeginInit();
                            bmp.CacheOption = BitmapCacheOption.OnLoad;
                            bmp.StreamSource = stream;
                            bmp.EndInit();

                            bmp.Freeze();

                            src = bmp;
                        }
                    }
                }
            }

            return src;
        }
    }
}
