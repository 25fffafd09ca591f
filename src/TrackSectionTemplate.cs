using UnityEngine;
using System;
using System.Collections.Generic;

// a section of track: three lanes of features, read from Resources/TrackSections
[Serializable]
public class TrackSectionTemplate {

	/// <summary>
	/// JsonUtility needs an object at the top level, so the section array is wrapped in Sections.
	/// </summary>
	[Serializable]
	public class SectionList
	{
		public List<TrackSectionTemplate> Sections = new List<TrackSectionTemplate>();
	}

	/// <summary>
	/// Used where no non-orb feature covers the position: a plain segment with no type and no side.
	/// </summary>
	private static TrackFeature _plainSegment = new TrackFeature { Type = TrackFeature.eType.NONE, Side = TrackFeature.eSide.NONE };

	public string Name;
	public int Difficulty;
	public int NumSegments;
	public bool AllowAttacks;
	public List<TrackLaneTemplate> Lanes = new List<TrackLaneTemplate>();

	public static void InitAll()
	{
		SectionList list = JsonUtility.FromJson<SectionList>(Resources.Load<TextAsset>("TrackSections").text);
		// The sort puts the easiest sections first; List.Sort is not stable, so sections of equal
		// difficulty may come in any order.
		list.Sections.Sort((x, y) => x.Difficulty.CompareTo(y.Difficulty));
		foreach (TrackSectionTemplate section in list.Sections)
		{
			foreach (TrackLaneTemplate lane in section.Lanes)
			{
				foreach (TrackFeature feature in lane.Features)
				{
					feature.ParentLane = lane;
				}
			}
			TrackGenerator.addTrackTemplate(section);

			// the main menu's track runs on one section, the easiest
			if (Game.instance == null)
			{
				break;
			}
		}
	}

	/// <summary>
	/// The range is half-open: with StartSegment 2 and getEndSegment 5, positions 2, 3 and 4 are
	/// covered.
	/// </summary>
	private static bool covers(TrackFeature feature, int position)
	{
		return position >= feature.StartSegment && position < feature.getEndSegment();
	}

	public TrackSegmentRuntime ConfigSegmentGeometry(int laneid, float theta, int segid, int templateStartID)
	{
		// For example, segid 47 in a section that starts at 40 is position 7.
		int position = segid - templateStartID;
		List<TrackFeature> features = Lanes[laneid].Features;

		// The geometry comes from the first covering non-orb feature only. After that, every
		// covering orb feature adds its pickups to the same segment.
		TrackFeature geometry = features.Find(f => f.Type != TrackFeature.eType.ORB && covers(f, position)) ?? _plainSegment;
		TrackSegmentRuntime segment = geometry.ConfigSegmentGeometry(new TrackFeature.SegmentInfo(geometry, position), laneid, theta, segid, templateStartID);

		foreach (TrackFeature feature in features)
		{
			if (feature.Type == TrackFeature.eType.ORB && covers(feature, position))
			{
				feature.ConfigSegmentPickups(new TrackFeature.SegmentInfo(feature, position), segment);
			}
		}
		return segment;
	}
}
