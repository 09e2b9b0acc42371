/*
 * An app service with an observable Initialize and a Setup that receives the AppManager.
 */
using UniRx;

namespace Brinonor.OilHunt2
{
	public interface ISubSystem
	{
		UniRx.IObservable<Unit> Initialize();
		void Setup(AppManager app);
	}
}
