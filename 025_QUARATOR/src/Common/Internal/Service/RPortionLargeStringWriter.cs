using System;
using QUARATOR.Common.Internal.Service;

namespace QUARATOR.Common.Internal.Service
{
    /// <summary>
    /// Писатель LOB-ов в БД
    /// </summary>
    public class RPortionLargeStringWriter
    {
        private decimal? largeObjectID;
        /// <summary>
        /// Created by OpenClob; it is null until the object is opened.
        /// </summary>
        private RXLOBAppendService appendClobService;

        /// <summary>
        /// Идентификатор LOB объекта
        /// </summary>
        public decimal? LargeObjectID
        {
            get
            {
                return largeObjectID;
            }
        }
        
        /// <summary>
        /// Конструктор
        /// </summary>
        public RPortionLargeStringWriter()
        {
            largeObjectID = null;
        }

        /// <summary>
        /// Открыть CLOB для записи
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        public void OpenClob(IRSaveProvider pConnection)
        {
            // Required order: open, then any number of InsertPart calls, then close, all on the
            // same connection, because append and close pass no identifier.
            RXLOBOpenService openLOBService = new RXLOBOpenService();
            openLOBService.Execute(pConnection);

            largeObjectID = openLOBService.LargeObjectID;

            appendClobService = new RXLOBAppendService();
        }

        /// <summary>
        /// Записать кусок CLOB
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        /// <param name="part">Кусок текста</param>
        public void InsertPart(IRSaveProvider pConnection, string part)
        {
            if (!LargeObjectID.HasValue || appendClobService == null)
            {
                // Thrown if OpenClob has not been called.
                throw new ArgumentException("Запись в неоткрытый CLOB невозможна");
            }

            appendClobService.Value = part;

            appendClobService.Execute(pConnection);
        }

        /// <summary>
        /// Закрыть CLOB
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        public void CloseClob(IRSaveProvider pConnection)
        {
            // The identifier stays set after closing, so a later InsertPart is not blocked by this
            // class.
            RXLOBCloseService closeLOBService = new RXLOBCloseService();
            closeLOBService.Execute(pConnection);
        }

        /// <summary>
        /// Удалить составной объект
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        /// <param name="largeObjectID">Идентификатор объекта</param>
        public static void DeleteClob(IRSaveProvider pConnection, decimal largeObjectID)
		{
			new RXLOBDeleteService(){LargeObjectID = largeObjectID}.Execute(pConnection);
		}
    }
    
}
