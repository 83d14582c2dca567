/*
 * Declares contracts for writing initial solver data as XML, for supplying default settings per
 * physics and domain, and for time steps whose end times SolverSettings keeps increasing.
 */
using System.ComponentModel;
using System.Xml;

namespace Melmedex.SolverManager.ServerLib
{
	public interface IDefaults
	{
		void GetInitialData(XmlTextWriter xml);
	}

	public interface IPhysicsAnalysisSettingsProvider
	{
		SolverSettings GetDefaultSettings( SolverPhysics physicsType, SolverDomain analysisType );
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public interface ISupportsTimeSteps
	{
		int Count { get; set; }
		int Current { get; set; }
		int RestartFromSubStep { get; set; }

		double EndTime( int step );
		void EndTime( int step, double val );
	}
}
