/*
 * Holds global design settings as mutable static fields, read and written across the program and
 * grouped into general control values and street-sprawl values.
 */
using System;

namespace ZalmeVan.Optimization
{
    /// <summary>
    /// Serialization works on instances, so this attribute has no effect on these static fields.
    /// </summary>
    [Serializable]
    public static class ControlParameters
    {
        public static bool AlignToBorder;
        public static int FixedRotationValue;
        public static bool AlignTo45;
        public static int MinBlockSize;
        public static int MinDistance;

        #region Controlparameters
        public static double repForce = 1.0;
        public static double repRate = 1.0;

        public static bool propChange = true;
        public static double propForce = 0.2;
        public static double propRate = 1;

        public static double rotForce = 0.25;
        public static double rotRate = 1;
        public static bool rotate = true;

        public static bool borderRot = true;
        public static double borderRotForce = 1;
        public static double borderRotRate = 1;

        public static double attractForce = 0.1;
        public static double attractRadius = 20;

        public static int MinNrBuildings = 10, MaxNrBuildings = 20;
        public static double Density = 0.5;

        public static double MinSideRatio = 0.5;
        public static double MinArea = 200, MaxArea = 1000, MinSide = 3;

        public static int MinBldArea = 50, MaxBldArea = 150, MinBldSide = 5, MaxBldSide = 10;
        public static int MinBldHeigth = 10, MaxBldHeigth = 50;

        public static int FloorHeigth = 3;

        public static string Scenario = "";
        public static int RepeatAdapt = 30;

        public static int IsovistCellSize = 10;

        /// <summary>
        /// This is a separate field from Density above, because C# names are case-sensitive.
        /// </summary>
        public static int density = 50;
        public static int roomsNr = 50;
        /// <summary>
        /// Computed once when the class is initialised, from the starting value of roomsNr: 50 ×
        /// 1.25 = 62.5. Later changes to roomsNr do not update it.
        /// </summary>
        public static double thresH = roomsNr * 1.25;
        public static double sDamp = 0.5;
        public static int addDist = 50;
        public static bool jumps = true;
        public static bool instantUpdate = false;

        public static FieldForVisual VisualiseAnalysis = FieldForVisual.IsovistAnalysis;

        public static int popSize = 1;
        public static double pressVal = 2;
        public static double crossRate = 0.75;
        public static bool doCross = true;
        public static bool elite = false;
        public static bool plusSel = true; //true - plusselection; false - komma selection

        public static int p = 2;

        public static int TreeDepth = 7;

        public static bool Choice = true;
        public static bool Centrality = true; // false corresponds to connectivity...
        #endregion
        #region Sprawl
        public static int AngleRange = 10;
        public static int LengthRange = 300;
        public static int MinLength = 110;
        public static int MaxChilds = 4;
        public static int LineWidth = 2;
        public static int MaxSlope = int.MaxValue;
        public static float ProbabToAddArms = 1;
        public static double ParcelWidth = 20;
        public static double ParcelDepth = 30;
        public static string DisplayMeasure = "White";
        #endregion
    }
}
