/*
 * Holds at most one database-provider setup and, when Configura runs, adds its registrations to a
 * service collection. Usa<T> stores a Configuracion<T> that wraps the caller's options callback; a
 * later call to Usa replaces it, and Quita clears it so Configura registers nothing. The stored
 * setup registers T as the scoped IProveedorDeConexion, registers the credential,
 * connection-string and connection builder providers, and exposes the provider's connection as
 * scoped DbConnection and IDbConnection. OpcionesProveedorConexion lets the callback choose the
 * builders for credentials, connection string and connection, and each of its methods returns the
 * same instance so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Bd.Servicios;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Bd.Configuraciones;

/// <inheritdoc/>
public class OpcionesDeInyeccionDeBd : IOpcionesDeInyeccion, IOpcionesConfigurablesUnicas<OpcionesDeInyeccionDeBd.IConfiguracion>
{
    /// <summary>
    /// The single stored setup. It stays null until Usa or the interface setter assigns one.
    /// </summary>
    private      IConfiguracion configuracion;
    IConfiguracion IOpcionesConfigurablesUnicas<IConfiguracion>.Configuracion
    {
        get => configuracion;
        set => configuracion = value;
    }

    /// <inheritdoc/>
    internal void Configura(IServiceCollection p_servicios)
    {
        // With no stored setup the call does nothing, so no database services are added.
        configuracion?.Configura(p_servicios);
    }

    /// <inheritdoc/>
    public void Quita()
    {
        configuracion = null;
    }

    /// <summary>
    /// Usa el proveedor de Bd dado en toda la aplicación.
    /// </summary>
    /// <typeparam name="T">Proveedor de Bd.</typeparam>
    /// <param name="p_configuracion">Proveedor configurado.</param>
    public void Usa<T>(Action<OpcionesProveedorConexion> p_configuracion)
        where T : class, IProveedorDeConexion
    {
        // Replaces any earlier setup. The callback is only stored here; it is passed on when
        // Configura registers the provider.
        configuracion = new Configuracion<T>(p_configuracion);
    }

    private class Configuracion<T> : IConfiguracion where T : class, IProveedorDeConexion
    {
        private readonly Action<OpcionesProveedorConexion> configuracion;

        public Configuracion(Action<OpcionesProveedorConexion> p_configuracion)
        {
            configuracion = p_configuracion;
        }
        
        public void Configura(IServiceCollection p_servicios)
        {
            p_servicios.IncluyeServicio<IProveedorDeConexion, T, OpcionesProveedorConexion>(opciones =>
            {
                // The scoped lifetime is set before the caller's callback runs, so the callback
                // sees it as the starting value.
                opciones.TieneCicloDeVida(ServiceLifetime.Scoped);

                // The caller's callback then adds its own choices, such as the builders set
                // through UsaCredenciales, UsaCadenaConexion or UsaConexion.
                configuracion(opciones);
            });
            
            p_servicios.AddScoped<IProveedorDeCredencialesBD, ProveedorDeCredencialesBD>();
            p_servicios.AddSingleton<IProveedorDeConstructorDeCadenaConexion, ProveedorDeConstructorDeCadenaConexion>();
            p_servicios.AddSingleton<IProveedorDeConstructorDeConexion, ProveedorDeConstructorDeConexion>();

            // Because both this registration and IProveedorDeConexion are scoped, each scope asks
            // its provider once and every resolution of DbConnection in that scope returns the
            // same connection.
            p_servicios.AddScoped<System.Data.Common.DbConnection>(s => s.GetRequiredService<IProveedorDeConexion>().DameConexion());
            // Resolves to the DbConnection registered just above, so IDbConnection and
            // DbConnection give the same instance within a scope.
            p_servicios.AddScoped<System.Data.IDbConnection>(s => s.GetService<System.Data.Common.DbConnection>());
        }
    }

    /// <inheritdoc/>
    public sealed class OpcionesProveedorConexion : OpcionesDeServicio
    {
        /// <summary>
        /// Indica el servicio que genere las credenciales de Bd.
        /// </summary>
        /// <typeparam name="TService">Tipo del servicio.</typeparam>
        /// <param name="p_serviceLifetime">Ciclo de vida.</param>
        public OpcionesProveedorConexion UsaCredenciales<TService>(ServiceLifetime? p_serviceLifetime = null)
        where TService : class, IConstructorDeCredencialesBD
        {
            // The lifetime defaults to null here and is passed on unchanged, unlike the
            // connection-string and connection builders, which default to Singleton.
            base.Usa<IConstructorDeCredencialesBD, TService>(p_serviceLifetime);
            return this;
        }

        /// <inheritdoc cref="UsaCredenciales{TService}(ServiceLifetime?)"/>
        public OpcionesProveedorConexion UsaCredenciales<TService>(Func<IServiceProvider, TService> p_proveedor, ServiceLifetime? p_serviceLifetime = null)
            where TService : class, IConstructorDeCredencialesBD
        {
            // This overload registers the builder through the given factory instead of by its
            // type.
            base.Usa<IConstructorDeCredencialesBD, TService>(p_proveedor, p_serviceLifetime);
            return this;
        }

        /// <summary>
        /// Indica el servicio que genere la cadena de conexión.
        /// </summary>
        /// <typeparam name="TService">Tipo del servicio.</typeparam>
        /// <param name="p_serviceLifetime">Ciclo de vida.</param>
        public OpcionesProveedorConexion UsaCadenaConexion<TService>(ServiceLifetime? p_serviceLifetime = ServiceLifetime.Singleton)
        where TService : class, IConstructorDeCadenaConexion
        {
            // The Singleton default means one builder serves the whole application unless the
            // caller passes another lifetime.
            base.Usa<IConstructorDeCadenaConexion, TService>(p_serviceLifetime);
            return this;
        }

        /// <inheritdoc cref="UsaCadenaConexion{TService}(ServiceLifetime?)"/>
        public OpcionesProveedorConexion UsaCadenaConexion<TService>(Func<IServiceProvider, TService> p_proveedor, ServiceLifetime? p_serviceLifetime = ServiceLifetime.Singleton)
            where TService : class, IConstructorDeCadenaConexion
        {
            base.Usa<IConstructorDeCadenaConexion, TService>(p_proveedor, p_serviceLifetime);
            return this;
        }

        /// <summary>
        /// Indica el servicio que crea la conexión.
        /// </summary>
        /// <typeparam name="TService">Tipo del servicio.</typeparam>
        /// <param name="p_serviceLifetime">Ciclo de vida.</param>
        public OpcionesProveedorConexion UsaConexion<TService>(ServiceLifetime? p_serviceLifetime = ServiceLifetime.Singleton)
        where TService : class, IConstructorDeConexion
        {
            // The Singleton default also applies to the connection builder.
            base.Usa<IConstructorDeConexion, TService>(p_serviceLifetime);
            return this;
        }

        /// <inheritdoc cref="UsaConexion{TService}(ServiceLifetime?)"/>
        public OpcionesProveedorConexion UsaConexion<TService>(Func<IServiceProvider, TService> p_proveedor, ServiceLifetime? p_serviceLifetime = ServiceLifetime.Singleton)
            where TService : class, IConstructorDeConexion
        {
            base.Usa<IConstructorDeConexion, TService>(p_proveedor, p_serviceLifetime);
            return this;
        }
    }

    /// <summary>
    /// Configuración
    /// </summary>
    public interface IConfiguracion
    {
        /// <summary>
        /// Configura los servicios.
        /// </summary>
        /// <param name="p_servicios">Colección de servicios.</param>
        void Configura(IServiceCollection p_servicios);
    }
}
