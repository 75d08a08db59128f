#nullable enable
using System;
using System.Diagnostics;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Trazas.Configuraciones;

//Arranque de una aplicación ASP.NET Core: las opciones de trazas vienen de la sección "Trazas"
var l_constructor = WebApplication.CreateBuilder(args);
l_constructor.Services.Configure<OpcionesDeTrazas>(l_constructor.Configuration.GetSection("Trazas"));
var l_aplicacion = l_constructor.Build();

var l_proveedor = new ProveedorDeOpcionesDeConfiguracion();
l_proveedor.Trazas().Usa();
l_aplicacion.ConfiguraTrazas(l_proveedor);

//Cada línea de la entrada estándar sale como traza
string? l_linea;
while ((l_linea = Console.ReadLine()) != null)
    Trace.WriteLine(l_linea);
