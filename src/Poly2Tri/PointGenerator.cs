/*
 * Builds point sets for triangulation, either random or on a regular grid, inside a square of side
 * scale centered on the origin.
 */
using System;
using System.Collections.Generic;

namespace Poly2Tri
{
    public class PointGenerator
    {
        public PointGenerator()
        { 

        }

        public static List<TriangulationPoint> UniformDistribution( int n, double scale)
        {
          List<TriangulationPoint> points = new List<TriangulationPoint>();

            for (int i = 0; i < n; i++)
            {
                // Each coordinate is scale*(0.5 - r) with r in [0,1), so it lies in (-scale/2,
                // scale/2]. For example, scale 10 and r 0.2 give 3.
                points.Add(new TriangulationPoint(scale * (0.5 - RNG.NextDouble()), scale * (0.5 - RNG.NextDouble())));
            }

            return points;
        }

        public static List<TriangulationPoint> UniformGrid(int n, double scale)
        {
            double step = scale / n;
            double halfScale = 0.5 * scale;

            double x = 0.0;
            double y = 0.0;

            List<TriangulationPoint> points = new List<TriangulationPoint>();

            // The loops run n+1 times per axis, so the grid includes both edges. For n=2 and
            // scale=10, step is 5 and the coordinates are 5, 0 and -5, giving 9 points.
            for (int i = 0; i < n + 1; i++)
            {
                x = halfScale - i * step;
                for (int j = 0; j < n + 1; j++)
                {
                    y = halfScale - j * step;
                    points.Add( new TriangulationPoint(x, y));
                }
            }

            return points;
        }

        private static readonly Random RNG = new Random();
    }

}
