#pragma warning disable 1591

namespace BRARITOR.Syvelix.App.Droid {
	
	
	/// <summary>Fornece acesso a todos os recursos para este projeto.</summary>
	public partial class Resource {
		
		/// <summary>Classes de definição de recursos de estilo personalizado.</summary>
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
