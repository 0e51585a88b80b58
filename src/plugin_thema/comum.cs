using System.Collections.Generic;
using nfse_thema;

namespace plugin_thema
{
	/// <summary>
	/// State shared by the plug-in's classes: the messages of the municipality's last error list.
	/// </summary>
	public class comum
	{
		static public List<MensagemRetorno> listaRetornoMsg = new List<MensagemRetorno>();
	}
}
