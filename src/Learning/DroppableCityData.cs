/*
 * Serializable shape of the dropped-cities JSON file: a list of per-city records, each saying
 * whether the city sits validly on the map, whether it holds the correct building, and which city
 * and building it names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Learning
{
    [System.Serializable]
    public class DroppableCityData
    {
        public List<CustomCityData> cityDataList = new List<CustomCityData>();
    }
    [System.Serializable]
    public class CustomCityData
    {
        public bool isValidOnMap;
        public bool hasCorrectBuilding;
        public string cityName;
        public string buildingName;
    }
}
