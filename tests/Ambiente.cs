using System;

namespace tests
{
	/// <summary>
	/// The test CNPJ of stubs/certificado.sh, and the municipal service's stand-in, started once on
	/// the address of App.config.
	/// </summary>
	static class Ambiente
	{
		public const string Cnpj = "11222333000181";
		
		static readonly Lazy<bool> servidor = new Lazy<bool>(() => {
			new ServidorNfse.Servidor().Iniciar("http://127.0.0.1:18081/");
			return true;
		});
		
		static public void IniciarServidor()
		{
			var iniciado = servidor.Value;
		}
	}
}
