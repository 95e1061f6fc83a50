/*
 * Builds the four wall collision planes of a pitch 30 wide, 50 long and 100 high, each centred on
 * its side and using attenuation 0.3. pitchCollision stays null until initPitchCollision runs, and
 * each call replaces the list.
 */
using System.Collections.Generic;
using GCore;
using UnityEngine;

namespace RennoTro
{
    public class MatchContextData:Singleton<MatchContextData>
    {
        private int GOAL_WIDTH = 6;
        private int GOAL_HEIGHT = 2;

        private int pitchWidth = 30;
        private int pitchLength = 50;
        private int pitchHeight = 100;

        private float wallAttenuation = 0.3f;
        private float goalNetAttenuation = 0.1f;

        public List<CollisionPlane> pitchCollision;

        public void initPitchCollision()
        {
            pitchCollision = new List<CollisionPlane>();
            
            // Wall at x = 0, centred at (0, 50, 25); the others sit at z = 50, x = 30 and z = 0.
            Vector3 dm  = new Vector3(0f,  pitchHeight/2f,  pitchLength/2f);
            pitchCollision.Add(new CollisionPlane(dm, ECollisionPlaneDir.ECollisionPlaneDir_YZ, pitchHeight, pitchLength, wallAttenuation));
            dm  = new Vector3( pitchWidth/2f,  pitchHeight/2f,  pitchLength);
            pitchCollision.Add(new CollisionPlane(dm, ECollisionPlaneDir.ECollisionPlaneDir_NXY, pitchWidth, pitchHeight, wallAttenuation));
            dm  = new Vector3( pitchWidth,  pitchHeight/2f,  pitchLength/2f);
            pitchCollision.Add(new CollisionPlane(dm, ECollisionPlaneDir.ECollisionPlaneDir_NYZ, pitchHeight, pitchLength, wallAttenuation));
            dm  = new Vector3(pitchWidth/2f, pitchHeight/2f,  0);
            pitchCollision.Add(new CollisionPlane(dm, ECollisionPlaneDir.ECollisionPlaneDir_XY, pitchWidth, pitchHeight, wallAttenuation));

        }
    }
}
