#pragma warning disable 1591

namespace VALLALIN {
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		static Resource() {
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			SpriteSheetRuntime.Resource.String.library_name = global::VALLALIN.Resource.String.library_name;
			global::Xamarin.InAppBilling.Resource.String.library_name = global::VALLALIN.Resource.String.library_name;
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f060000
			public const int Theme_Splash = 2130968576;
			
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int Icon = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int Splash = 2130837505;
			
			static Drawable() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f040000
			public const int library_name = 2130903040;
			
			// aapt resource value: 0x7f040001
			public const int Hello = 2130903041;
			
			// aapt resource value: 0x7f040002
			public const int ApplicationName = 2130903042;
			
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Attribute {
			
			static Attribute() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
	}
}
#pragma warning restore 1591
