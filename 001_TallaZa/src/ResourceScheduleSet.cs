/*
 * Holds resource schedules and injects the asset bundle data of those active now.
 * MakeInjectionToResources refreshes ActiveSchedules using LocalNow and passes their
 * AssetBundleData to LSInjectableResources.Inject.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using TallaZa.Data;
using TallaZa.Data.SQLite;


public class ResourceScheduleSet : DbEntitySet<GameContext, ResourceSchedule>
{	
	[Generated]
	public ResourceScheduleSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	public ResourceScheduleSet(GameContext context, IEnumerable<ResourceSchedule> entities) : base(context, entities)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	public ResourceScheduleSet(GameContext context) : base(context)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	private void Initialize_Generated()
	{
		

	}
	
	
	public IEnumerable<ResourceSchedule> ActiveSchedules { get; private set; }
	
	
	private void Initialize()
	{
		// Stays empty until MakeInjectionToResources runs for the first time.
		this.ActiveSchedules = new ResourceSchedule[0];
	}
	
	
	// インジェクションを実行する
	public void MakeInjectionToResources()
	{
		this.UpdateActiveSchedules();
		
		LSInjectableResources.Inject(this.ActiveSchedules.Select(x => x.AssetBundleData));
	}

	private void UpdateActiveSchedules()
	{
		// ToList fixes the result at this moment. Without it, the lazy query would be evaluated
		// again on each read.
		this.ActiveSchedules = this.GetActiveSchedulesAt(LSDateTime.LocalNow).ToList();
	}

	public IEnumerable<ResourceSchedule> GetActiveSchedulesAt(DateTime time)
	{
		// Lazy and ordered by Id. Each enumeration checks every schedule again against the given
		// time.
		foreach (var schedule in this.Entities.OrderBy(x => x.Id)) {
			if (schedule.IsActiveAt(time)) yield return schedule;
		}
	}
}
