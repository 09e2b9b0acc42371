/*
 * Save store exposing async setup, the PlayerValues record, and keyed values stored persistent or
 * not.
 */
using UniRx;

namespace Brinonor.OilHunt2.Save
{
	public interface ISaveAdapter
	{
		UniRx.IObservable<Unit> Initialize();
		bool IsReady { get; }
		PlayerValues Values { get; set; }
		void SetValue<T>(string key, T dataValue, bool persistent);
		T GetValue<T>(string key, T defaultValue, bool persistent);
		void Reset();
	}
}
