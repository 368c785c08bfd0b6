// Stand-in for the runtime's procedure base class, which the jobs derive from.
using GeneXus.Application;
using System.Globalization;
using System.Threading;
namespace GeneXus.Procedure {
	public abstract class GXProcedure
	{
		protected IGxContext context;
		protected bool IsMain;

		public virtual void initialize( )
		{
		}

		public virtual void cleanup( )
		{
		}

		// The host program ends the process once the job has returned.
		protected void ExitApp( )
		{
		}

		// The callback runs with the culture and UI culture of the thread that asks for it.
		public static WaitCallback PropagateCulture( WaitCallback callback )
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo uiCulture = CultureInfo.CurrentUICulture;
			return state =>
			{
				CultureInfo.CurrentCulture = culture;
				CultureInfo.CurrentUICulture = uiCulture;
				callback(state);
			};
		}
	}
}
