using System;
using System.Threading;

namespace QUARATOR.Core
{
	/// <summary>
	/// Представляет основу для реализации класса <see cref="IDisposable"/>.
	/// </summary> 
	public abstract class RDisposableObject : MultiThreadCompatibleObject, IDisposable
	{
		#region Constructors

		/// <summary>
		/// Конструирует новый экземпляр класса <see cref="RDisposableObject"/>.
		/// </summary>
		public RDisposableObject()
		{
			// Runs after the base constructors, so BeforeInitialize and Initialize overrides run
			// before this assignment.
			m_bDisposed=false;
		}
		#endregion

		#region Private fields

		bool m_bDisposed;

		/// <summary>
		/// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
		/// </summary>
		public void Dispose()
		{
			bool lockTaken = false;
			object syncObject=null;

			try
			{
				// Disposal runs under SyncObject, so it is serialized with code that holds Lock().
				Monitor.Enter(syncObject=SyncObject, ref lockTaken);
				if (!m_bDisposed)
				{
					Disposing(true);
					// An override that does not call the base with true leaves the flag clear, so
					// finalization stays and a later Dispose runs Disposing again.
					if (m_bDisposed)
						GC.SuppressFinalize(this);
				}
			}
			finally
			{
				if (lockTaken) Monitor.Exit(syncObject);
			}
		}
		#endregion

		/// <summary>
		/// Освобождает неуправляемые ресурсы и при необходимости освобождает управляемые ресурсы.
		/// </summary>
		/// <param name="bDirectlyDispose">Значение <b>false</b> означает, что метод <see cref="Disposing"/> вызван из деструктора по причине, что о данном объекте забыли
		/// и вызов данного метода производится из потока сборки мусора.</param>
		protected virtual void Disposing(bool bDirectlyDispose)
		{
			// Only direct disposal marks the object; a call with false does not set the flag.
			if (bDirectlyDispose) m_bDisposed = true;
		}

		/// <summary>
		/// Возвращает значение, указывающее, удален ли объект.
		/// </summary>
		internal bool IsDisposed
		{
			get
			{
				return m_bDisposed;
			}
		}


		/// <summary>
		/// Если объект помечен, как <b>Disposed</b>, то выбрасывает исключение <see cref="ObjectDisposedException"/>.
		/// </summary>
		protected void VerifyNotDisposed()
		{
			// The exception carries an empty object name.
			if (IsDisposed) throw new ObjectDisposedException("");
		}
	}
}
