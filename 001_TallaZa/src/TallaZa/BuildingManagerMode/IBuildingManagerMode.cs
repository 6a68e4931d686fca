/*
 * Mode that raises OnModeFinished and exposes its finished state and frame.
 */
using System;

namespace TallaZa.BuildingManagerMode
{
	public interface IBuildingManagerMode {

		event Action<IBuildingManagerMode> OnModeFinished;

		bool IsFinished { get; }
		int FinishedFrame { get; }
		
	}
}
