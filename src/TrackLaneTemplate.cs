/*
 * A serializable lane of a track section that holds the features read from JSON.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TrackLaneTemplate {

	public List<TrackFeature> Features = new List<TrackFeature>();
}
