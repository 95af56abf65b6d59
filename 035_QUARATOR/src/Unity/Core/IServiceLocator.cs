using System;

namespace QUARATOR.Unity.Core
{
    /// <summary>
    /// Служба поиска зарегистрированных экземпляров
    /// </summary>
    public interface IServiceLocator
    {
        /// <summary>
        /// Регистрирует новый тип
        /// </summary>
        /// <param name="TInterface">Регистрируемый тип</param>
        /// <param name="TImplementor">Тип регистрируемого экземпляра</param>
        void Register(Type TInterface, Type TImplementor);

        /// <summary>
        /// Регистрирует новый тип
        /// </summary>
        /// <typeparam name="TInterface">Регистрируемый тип</typeparam>
        /// <typeparam name="TImplementor">Регистрируемый тип экземпляра</typeparam>
        void Register<TInterface, TImplementor>() where TImplementor : TInterface;

        /// <summary>
        /// Регистрирует новый тип как singleton
        /// </summary>
        /// <param name="TInterface">Регистрируемый тип</param>
        /// <param name="TImplementor">Тип регистрируемого экземпляра</param>
        void RegisterAsSingleton(Type TInterface, Type TImplementor);

        /// <summary>
        /// Регистрирует новый тип как singleton
        /// </summary>
        /// <typeparam name="TInterface">Регистрируемый тип</typeparam>
        /// <typeparam name="TImplementor">Регистрируемый тип экземпляра</typeparam>
        void RegisterAsSingleton<TInterface, TImplementor>() where TImplementor : TInterface;

        /// <summary>
        /// Регистрирует созданный экземпляр
        /// </summary>
        void RegisterInstance<TInterface>(TInterface instance);

        /// <summary>
        /// Поиск экземпляра указанного типа
        /// </summary>
        /// <typeparam name="T">Тип искомого объекта</typeparam>
        /// <returns>Экземпляр указанного типа</returns>
        T Resolve<T>();

        /// <summary>
        /// Поиск экземпляра указанного типа
        /// </summary>
        /// <typeparam name="T">Тип искомого объекта</typeparam>
        /// <returns>Экземпляр указанного типа</returns>
        T TryResolve<T>();

        /// <summary>
        /// Поиск экземпляра указанного типа
        /// </summary>
        /// <returns>Экземпляр указанного типа</returns>
        object Resolve(Type objectType);
    }
}
