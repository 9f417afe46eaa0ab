using ZalmeVan.Geometry;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Common.PolygonManipulation;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using OpenTK;

namespace ZalmeVan.Optimization
{
    /*
     * Class used in the BenchmarkStreet Class to facilitate 
     * collisions between different footprints. Provides methods
     * to update the vertecies and position of a given collider
     */
    public class ColliderPolygon : Poly2D
    {
        /* Variables for keeping track of physics of overall building system*/
        private Body _body;
        public float Rotation { get; set; }

        /* Vairables for physical 2d shape of a station*/
        private Fixture fixture;

        /* Constructor used for physical poly interactions */
        public ColliderPolygon(World world, Poly2D basicShape) :
            /* shape of the station footprint*/
            base(basicShape)
        {
            /* 1. Create Body*/
            /* Sets the body position to the footprint center */
            Microsoft.Xna.Framework.Vector2 pos = new Microsoft.Xna.Framework.Vector2(Convert.ToSingle(basicShape.Center.X), Convert.ToSingle(basicShape.Center.Y));

            /* Creates the body with the given position in the world */
            _body = new Body(world, pos);

            /* Sets the body type to dynamic */
            _body.BodyType = BodyType.Dynamic;

            /* Sets the body to self sleeping to reduce computational costs */
            _body.SleepingAllowed = true;

            /* Sets the body to the default collision model*/
            _body.IgnoreCCD = true;

            /* 2. Create Collider Shape
             Station2D is set at 0,0,0 Data to easily make collider shape */
            Poly2D truePolyList = basicShape.Clone();

            truePolyList.Position = new Vector2d(0, 0);

            /* Farseer physics class that allows equal point vertex data */
            Vertices vertGroup = new Vertices();

            /* Populates vert data */
            foreach(Vector2d point in truePolyList.PointsFirstLoop)
            {
                vertGroup.Add(new Microsoft.Xna.Framework.Vector2(Convert.ToSingle(point.X), Convert.ToSingle(point.Y)));
            }

            var convexDecomposition = Triangulate.ConvexPartition(vertGroup, TriangulationAlgorithm.Earclip, true, 0.001f);
            var decomposedVertices = convexDecomposition[0];
            for (int i = 1; i < convexDecomposition.Count; i++)
            {
                var triangle = convexDecomposition[i];
                PolyClipError error;
                decomposedVertices = YuPengClipper.Union(decomposedVertices, triangle, out error)[0];
            }

            Single density = 1;
            PolygonShape shape = new PolygonShape(decomposedVertices, density);

            /* Sets up the physical shape for the body */
            fixture = _body.CreateFixture(shape);

            _body.Friction = 0;
            _body.AngularDamping = 0.01f;
            _body.LinearDamping = 0.01f;


        }

        /* Used to update the body with the given point data */
        public void UpdatePos()
        {
            /* 1. Update Rotation */
            float rotationDifference = _body.Rotation - Rotation;
            Rotate(rotationDifference);
            Rotation = _body.Rotation;

            /* 2. Update position */
            //Finds how far to step the collider
            Double stepDistInPx = 1;
            Vector2d stepDist = new Vector2d(_body.Position.X, _body.Position.Y) - Position;

            //Moves the collider the distance required
            Vector2d dist = stepDist * stepDistInPx;
            Position = Position + dist;

            _body.Position = new Microsoft.Xna.Framework.Vector2(Convert.ToSingle(Position.X),
                Convert.ToSingle(Position.Y));

            /* 3. Update Points of collider based on velocity data */
            //Rotates points back to facing Zero
            Poly2D currentCollider = Clone();
            currentCollider.Position = new Vector2d(0, 0);
            currentCollider.Rotate(-Rotation);
            Poly2D originalCollider = currentCollider.Clone();

            //Finds current area of the rotated footprint
            double currentArea =
                GeoAlgorithms2D.Area(currentCollider.PointsFirstLoop.ToList());
            
            //Updates the points of the collider based on velocity
            Vector2d rotatedStepDist = GeoAlgorithms2D.RotateVector(-Rotation, GeoAlgorithms2D.Centroid(currentCollider.PointsFirstLoop.ToList()), stepDist);
            
            //Finds the dimentions of the collider and privides a reference point of 0,0
            Vector2d refPoint = currentCollider.Center;

            //Encoding Distance information for collider
            double widthPos = 0;
            double heightPos = 0;

            //Encodes the measurement of the colliders corners and edges for easy calculations
            foreach(var item in currentCollider.PointsFirstLoop)
            {
                Vector2d checker = item - refPoint;
                if(Math.Abs(checker.X) > widthPos)
                {
                    widthPos = Math.Abs(checker.X);
                }

                if (Math.Abs(checker.Y) > heightPos)
                {
                    heightPos = Math.Abs(checker.Y);
                }
            }

            //Initalizes the amount we would like to scale the neighbouring points by
            double remainingArea = 0;
            double allowedChange = 0.2;

            if (rotatedStepDist.Y > rotatedStepDist.X)
            {
                for (int i = 0; i < currentCollider.PointsFirstLoop.Length; i++)
                {
                    Vector2d dist2 = currentCollider.PointsFirstLoop[i] - refPoint;

                    Vector2d distToEdges = new Vector2d(Math.Abs(dist2.X / widthPos), Math.Abs(dist2.Y / heightPos));

                    int signWidth = Math.Sign(dist2.X);
                    int signHeight = Math.Sign(dist2.Y);

                    //Salts the velocity direction for X, Y directions
                    Vector2d velocityDirection = new Vector2d(signWidth, signHeight * -1);

                    //Encodes information on the area that can be removed
                    double graphToMoveHeight = remainingArea * rotatedStepDist.X * widthPos * 2;

                    if(allowedChange < graphToMoveHeight)
                    {
                        //Scales the available area to not exceding the desired remaining area
                        double availableArea = currentArea / (heightPos * 2 + remainingArea * rotatedStepDist.Y * 2);

                        //Percentage available that the collider can
                        double percentageAvailableCollider = ((availableArea * -1) - (widthPos * 2));

                        currentCollider.PointsFirstLoop[i].X +=

                            ((rotatedStepDist.Y) * distToEdges.X * signWidth * remainingArea) +
                            (percentageAvailableCollider * distToEdges.X * signWidth);

                        currentCollider.PointsFirstLoop[i].Y += rotatedStepDist.Y * distToEdges.Y * velocityDirection.Y * remainingArea;
                    }
                    else
                    {
                        currentCollider = originalCollider.Clone();
                    }
                    
                }
            }
            else
            {
                for (int i = 0; i < currentCollider.PointsFirstLoop.Length; i++)
                {
                    Vector2d dist2 = currentCollider.PointsFirstLoop[i] - refPoint;

                    Vector2d distToEdges = new Vector2d(Math.Abs(dist2.X / widthPos), Math.Abs(dist2.Y / heightPos));

                    int signWidth = Math.Sign(dist2.X);
                    int signHeight = Math.Sign(dist2.Y);

                    //Salts the velocity direction for X, Y directions
                    Vector2d velocityDirection = new Vector2d(signWidth * -1, signHeight);

                    //Encodes information on the area that can be removed
                    double graphToMoveWidth = remainingArea * rotatedStepDist.Y * heightPos * 2;

                    if (allowedChange < graphToMoveWidth)
                    {
                        //Scales the available area to not exceding the desired remaining area
                        double availableArea = currentArea / (widthPos * 2 + remainingArea * rotatedStepDist.X * 2);

                        //Percentage available that the collider can
                        double percentageAvailableCollider = ((availableArea * -1) - (heightPos * 2));

                        currentCollider.PointsFirstLoop[i].X += rotatedStepDist.X * distToEdges.X * velocityDirection.X * remainingArea;

                        currentCollider.PointsFirstLoop[i].Y += rotatedStepDist.X * distToEdges.Y * velocityDirection.Y * remainingArea +
                            (percentageAvailableCollider * distToEdges.Y * velocityDirection.Y);
                    }
                    else
                    {
                        currentCollider = originalCollider.Clone();
                    }
                }
            }


            Vertices newArea = new Vertices();
            foreach (Vector2d point in currentCollider.PointsFirstLoop)
            {
                newArea.Add(new Microsoft.Xna.Framework.Vector2(Convert.ToSingle(point.X), Convert.ToSingle(point.Y)));
            }

            //Finds dens of collider
            Single density = 1;
            PolygonShape shape = new PolygonShape(newArea, density);

            //Destroys the old fixture and updates the shape data of the body
            _body.DestroyFixture(fixture);
            fixture = _body.CreateFixture(shape);

            /* 4. Updates Polygon to Body */

            Poly2D updatedShape = currentCollider.Clone();
            updatedShape.Position = Center;
            updatedShape.Rotate(Rotation);

            /* Puts the points back in the collider */
            Points = updatedShape.Points;



        }

        // Updates the collider shape to the farseer body
        public void UpdateFixture(World world, Poly2D newShape)
        {
            Rotation = 0;
            _body.Rotation = 0;

            Microsoft.Xna.Framework.Vector2 pos = new Microsoft.Xna.Framework.Vector2(Convert.ToSingle(newShape.Center.X), Convert.ToSingle(newShape.Center.Y));

            /* Moves the body to the given position in the world */
            _body.Position = pos;

            /* 2. Create Collider Shape
             Station2D is set at 0,0,0 Data to easily make collider shape */
            Poly2D truePolyList = newShape.Clone();

            truePolyList.Position = new Vector2d(0, 0);

            /* Farseer physics class that allows equal point vertex data */
            FarseerPhysics.Common.Vertices vertGroup = new FarseerPhysics.Common.Vertices();

            /* Populates vert data */
            foreach (Vector2d point in truePolyList.PointsFirstLoop)
            {
                vertGroup.Add(new Microsoft.Xna.Framework.Vector2(Convert.ToSingle(point.X), Convert.ToSingle(point.Y)));
            }

            Single density = 1;
            PolygonShape shape = new PolygonShape(vertGroup, density);

            /* Sets up the physical shape for the body */
            _body.DestroyFixture(fixture);
            fixture = _body.CreateFixture(shape);

            _body.Friction = 0;
            _body.AngularDamping = 0.01f;
            _body.LinearDamping = 0.01f;

            this.Points = newShape.Points;
        }
    }
}
