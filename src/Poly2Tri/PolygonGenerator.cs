/*
 * Builds random star-shaped polygons around the origin. Vertices sit at evenly spaced angles while
 * the radius takes a random walk held within [scale/10, scale/2]. The two methods differ only in
 * step size: the first mixes occasional large jumps with small steps scaled by vertexCount, and
 * the second always takes steps up to scale/10. Both share one Random instance.
 */
using System;

namespace Poly2Tri
{
    public class PolygonGenerator
    {
        static double PI_2 = 2.0 * Math.PI;

        public PolygonGenerator()
        {
        }

        public static Polygon RandomCircleSweep( double scale, int vertexCount)
        {
            PolygonPoint point;
            double radius = scale / 4;    
            PolygonPoint[] points = new PolygonPoint[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                do
                {
                    // Index 0 and every 250th vertex jump by up to ±scale/4, every other 50th
                    // vertex by up to ±scale/10, and the rest by up to ±12.5*scale/vertexCount.
                    if (i % 250 == 0)
                        radius += scale / 2 * (0.5 - RNG.NextDouble());
                    else if (i % 50 == 0)
                        radius += scale / 5 * (0.5 - RNG.NextDouble());
                    else
                        radius += 25 * scale / vertexCount * (0.5 - RNG.NextDouble());

                    // For positive scale, clamping means the loop condition is false after one
                    // pass, so each vertex takes a single step.
                    radius = radius > scale / 2 ? scale / 2 : radius;
                    radius = radius < scale / 10 ? scale / 10 : radius;

                } while (radius < scale / 10 || radius > scale / 2);

                // The angle is 2π·i/vertexCount, so vertices run counterclockwise from the
                // positive x axis. For example, vertexCount 4 gives 0°, 90°, 180° and 270°.
                point = new PolygonPoint(radius * Math.Cos(PI_2 * i / vertexCount) + 0,
                                         radius * Math.Sin(PI_2 * i / vertexCount) + 0);

                points[i] = point;
            }

            return new Polygon(points);
        }

        public static Polygon RandomCircleSweep2(double scale, int vertexCount)
        {
            PolygonPoint point;
            double radius = scale / 4;
            PolygonPoint[] points = new PolygonPoint[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                do
                {
                    // The step is up to ±scale/10. For scale 100, the radius starts at 25 and
                    // stays within [10, 50].
                    radius += scale / 5 * (0.5 - RNG.NextDouble());

                    radius = radius > scale / 2 ? scale / 2 : radius;
                    radius = radius < scale / 10 ? scale / 10 : radius;

                } while (radius < scale / 10 || radius > scale / 2);

                point = new PolygonPoint(radius * Math.Cos(PI_2 * i / vertexCount) + 0,
                                         radius * Math.Sin(PI_2 * i / vertexCount) + 0);

                points[i] = point;
            }

            return new Polygon(points);
        }


        private static readonly Random RNG = new Random();
    }


}
