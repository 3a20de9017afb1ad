/*
 * Runs the collectible stars. Two legacy particle emitters provide fixed pools, whose state lives
 * in ParticleData objects and is copied back to the emitters in every update(). While the player
 * falls, the foreground pool, split into three ParticleClumps, fills zone-height bands with
 * patterns; addStars places background particles around colliders. Any active star within twice
 * the player's radius is grabbed, credited through saveData.grabStar and flown to the counter by
 * one of 15 reused GUI copies. setup() must run before update() or any placement call.
 */
using UnityEngine;
using System.Collections.Generic;

public class stars : MonoBehaviour {

    //General
    public static Particle[] rawParticles = null;
    /// <summary>
    /// Index-aligned with rawParticles; particleClumps holds the same objects, so what a clump sets
    /// is what update() displays.
    /// </summary>
    public static ParticleData[] particles = null;
    /// <summary>
    /// Reused in turn by registerStarGrab; starGrabInx is the next one to show.
    /// </summary>
    public static List<GUIItem> grabbedStars = new List<GUIItem>();
    public static int starGrabInx = 0;
    public static float lastStarSoundTime = 0;
    public static int clumpInx = 0;
    public static ParticleClump[] particleClumps = null;

    //Background stuff
    public static Particle[] rawParticles2 = null;
    public static ParticleData[] particles2 = null;
    public static int stars2Inx = 0;

    /// <summary>
    /// World height of one band; getPlayerZone and ParticleClump.fillZone both divide space by it.
    /// </summary>
    public static float zoneHeight = 2f;

    public static ParticleEmitter pe;
    public static ParticleEmitter pe2;
    public static ParticleEmitter starSparkle;
    public static ParticleEmitter starSparkle2;
    public static ParticleEmitter starBurst;
    public static ParticleEmitter starGrab;
    public static int energy;

    public static GUIItem starScore;

    public static int maxStars = 150;

    public static int getStarCount()
    {
        return saveData.getStars();
    }
    public static void buy(int cost)
    {
        saveData.spendStars(cost);
        setStarText();
    }
    /// <summary>
    /// Shifts down half a zone and divides: y 7.5 gives (7.5 - 1) / 2 = 3.25, zone 3. The cast
    /// truncates toward zero, so any y between -1 and 3 gives zone 0, which fillZone ignores.
    /// </summary>
    public static int getPlayerZone()
    {
        return (int) (((beanboy.bodybone.position.y - zoneHeight / 2d) / zoneHeight));
    }
    public static void setup()
    {
        pe = GameObject.Find("starParticles").particleEmitter;
        pe2 = GameObject.Find("starParticles2").particleEmitter;
        starSparkle = GameObject.Find("starSparkle").particleEmitter;
        starSparkle2 = GameObject.Find("starSparkle2").particleEmitter;
        starBurst = GameObject.Find("starBurst").particleEmitter;
        starGrab = GameObject.Find("starGrab").particleEmitter;
        pe.Emit(75);
        pe2.Emit(25);
        rawParticles = pe.particles;
        rawParticles2 = pe2.particles;
        particles = new ParticleData[rawParticles.Length];
        particles2 = new ParticleData[rawParticles2.Length];
        // Every particle gets this full energy; update() subtracts a 64th per frame and restarts
        // it before zero, so no particle runs out and dies.
        energy = 64 * 1000;
        pe.minEnergy = energy;
        pe.maxEnergy = energy;
        pe2.minEnergy = energy;
        pe2.maxEnergy = energy;
        for (int a = 0; a < particles.Length; a++)
        {
            particles[a] = new ParticleData();
            particles[a].p = rawParticles[a];
            // (0, -100, 0) is where unused stars are parked throughout this file.
            particles[a].pos = new Vector3(0, -100, 0);
            rawParticles[a].energy = energy;
            rawParticles[a].startEnergy = energy;
            rawParticles[a].position = particles[a].pos;
            particles[a].origSize = rawParticles[a].size;
        }
        for (int a = 0; a < particles2.Length; a++)
        {
            particles2[a] = new ParticleData();
            particles2[a].p = rawParticles2[a];
            particles2[a].pos = new Vector3(0, -100, 0);
            rawParticles2[a].energy = energy;
            rawParticles2[a].startEnergy = energy;
            rawParticles2[a].position = particles2[a].pos;
            particles2[a].origSize = rawParticles2[a].size;
        }

        // Edits reach the emitter only when the arrays are assigned back, since the particles
        // property hands out a copy.
        pe.particles = rawParticles;
        pe2.particles = rawParticles2;

        particleClumps = new ParticleClump[3];
        for (int i = 0; i < 3; i++)
        {
            particleClumps[i] = new ParticleClump();
        }
        GameObject mainStarGrab = GameObject.Find("grabbedStar");
        for (int a = 0; a < 15; a++)
        {
            grabbedStars.Add(new GUIItem(Object.Instantiate(mainStarGrab) as GameObject));
            grabbedStars[a].fixAspect();
        }
        mainStarGrab.SetActive(false);

        // Each clump gets a third of the pool: with 75 particles, indices 0–24 go to clump 0,
        // 25–49 to clump 1 and 50–74 to clump 2, with inx wrapping at 25.
        particleClumps[0].particles = new ParticleData[rawParticles.Length / 3];
        particleClumps[1].particles = new ParticleData[rawParticles.Length / 3];
        particleClumps[2].particles = new ParticleData[rawParticles.Length / 3];
        int inx = 0;
        for (int a = 0; a < rawParticles.Length; a++)
        {
            int part = a / (rawParticles.Length / 3);
            particleClumps[part].particles[inx] = particles[a];
            inx++;
            if (inx >= rawParticles.Length / 3)
                inx = 0;
        }

        starScore = new GUIItem(GameObject.Find("_GUI_star"));
        starScore.set(true);
        starScore.guiText = GameObject.Find("_GUI_stars").guiText;
        starScore.bounceInx = 100;
        starScore.setChildren(true);
        setStarText();
    }

    /// <summary>
    /// Clumps are refilled in rotation, so a fourth zone takes over the clump used three fills ago.
    /// </summary>
    public static void fillZone(int zone)
    {
        particleClumps[clumpInx].fillZone(zone);
        clumpInx++;
        if (clumpInx >= particleClumps.Length)
            clumpInx = 0;
    }
    /// <summary>
    /// Freeing each clump's zone makes zoneFilled false, so the bands can be refilled on the next
    /// fall; update() shrinks the old stars away.
    /// </summary>
    public static void clearZones()
    {
        for (int a = 0; a < 3; a++)
        {
            particleClumps[a].zone = -1;
        }
    }
    public static bool zoneFilled(int zone)
    {
        for (int a = 0; a < particleClumps.Length; a++)
        {
            if (particleClumps[a].zone == zone)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Each shown copy moves a deltaTime * 10 share of the way to the viewport point (.915, .95)
    /// per frame and is hidden once its x is within .05 of it.
    /// </summary>
    public static void grabStarAnimate()
    {
        for (int a = 0; a < grabbedStars.Count; a++)
        {
            if (grabbedStars[a].guiTexture.enabled)
            {
                Vector3 dest = new Vector3(.915f, .95f, 1f);
                if (Mathf.Abs(grabbedStars[a].transform.position.x - dest.x) < .05)
                {
                    grabbedStars[a].guiTexture.enabled = false;
                }
                grabbedStars[a].transform.position = Vector3.Lerp(grabbedStars[a].transform.position, dest, Time.deltaTime * 10f);
            }
        }
    }
    /// <summary>
    /// Does nothing while game.gameIsReady is false, so early calls such as those from
    /// saveData.removeAllStars leave the counter unchanged.
    /// </summary>
    public static void setStarText()
    {
        if(game.gameIsReady)
        {
            starScore.bounceInx = 0;
            starScore.guiText.text = saveData.getStars() + "";
        }
    }
    public static void registerStarGrab(ParticleData p)
    {
        Vector3 worldStarPos = p.pos;

        grabbedStars[starGrabInx].guiTexture.enabled = true;
        grabbedStars[starGrabInx].transform.position = game.cam.WorldToViewportPoint(worldStarPos);
        starGrabInx++;
        if (starGrabInx >= grabbedStars.Count)
            starGrabInx = 0;

        saveData.grabStar(p.value);
        setStarText();

        // Pitch rises with height inside each 5-unit span: y 12.5 gives 2.5 / 5 = .5 and a pitch
        // of 1.125, then varied by up to 2%.
        float val = Mathf.Lerp(.9f, 1.35f, (beanboy.boy.trans.position.y % 5f) / 5f);
        val *= Random.Range(.98f, 1.02f);
        bool should = false;
        // Grabs closer together than .05 s share a single bell.
        if(Time.time - lastStarSoundTime > .05f)
        {
            should = true;
            lastStarSoundTime = Time.time;
        }
        if (should)
        {
            sound.playSound(sound.thisScript.bell, 1f, val);
        }

        // getRandValue returns only 1 or values from 10 up, so only bonus stars get the burst,
        // which emits as many particles as the star is worth.
        if(p.value >= 5)
        {
            starBurst.transform.position = p.pos;
            starBurst.Emit(p.value);
            sound.playSound(sound.thisScript.bellSpecial, 1f, Random.Range(.9f, 1.1f));
        }
        starGrab.transform.position = p.pos;
        starGrab.Emit();
        beanboy.pSys.transform.position = p.pos;
        beanboy.pSys.Emit(Random.Range(1, 3));
    }

    /// <summary>
    /// The index advances before use, so the first call returns index 1; after particles2.Length
    /// calls, a star still on screen is taken back and moved.
    /// </summary>
    public static ParticleData getStar2()
    {
        stars2Inx++;
        if (stars2Inx >= particles2.Length)
            stars2Inx = 0;
        return particles2[stars2Inx];
    }
    public static int getRandValue()
    {
        return getRandValue(false);
    }
    /// <summary>
    /// One chance in 5, or 1 in 50 for falling bands, of a bonus star, since int Random.Range
    /// excludes its top. The bonus grows with height: at half of towerHeight with a factor of 1.0,
    /// t is .5 and Lerp(10, 150, .5) = 80. Mathf.Lerp clamps t, so a negative y gives 10.
    /// </summary>
    public static int getRandValue(bool falling)
    {
        int chance = 5;
        if (falling)
            chance = 50;
        if (Random.Range(0, chance) == 0)
        {
            float y = beanboy.boy.trans.position.y;
            float h = stepBoxes.towerHeight;

            float val = Mathf.Min(1, y / h);
            val *= Random.Range(.501f, 1.5f);
            val = Mathf.Min(1, val);
            return (int)(Mathf.Lerp(10f, maxStars, val));
        }
        return 1;
    }
    /// <summary>
    /// Drops the collider's old stars, then rolls 0–24. A 14 puts one value-1 star just below the
    /// collider. A roll of 15–19 puts a column of three at extents.z (when roomOnLeft wins) or at
    /// extents.x, and re-rolls when neither side has room. A roll of 20–23 stacks three upward from
    /// the spot above the collider; anything else puts one star there.
    /// </summary>
    public static void addStars(collider coll)
    {
        for (int i = 0; i < coll.particles.Count; i++)
        {
            coll.particles[i].active = false;
        }
        coll.particles.Clear();
        ParticleData p;
        int val = 
        Random.Range(0, 25);
        Vector3 starPos = new Vector3((coll.extents.z + coll.extents.x) / 2, coll.extents.w + beanboy.radius, 0);

        // Stacked stars sit one player diameter apart.
        float rad = beanboy.radius * 2f;

        if (val == 14)
        {
            starPos = new Vector3((coll.extents.z + coll.extents.x) / 2, coll.extents.y - beanboy.radius, 0);
            p = getStar2();
            p.set(starPos, 1);
            coll.particles.Add(p);
            return;
        }
        else if (val >= 15 && val < 20)
        {
            if (coll.roomOnLeft || coll.roomOnRight)
            {
                int side = 0;
                if (coll.roomOnLeft && coll.roomOnRight)
                    side = Random.Range(0, 2);
                else if (coll.roomOnLeft)
                    side = 0;
                else
                    side = 1;

                if (side == 0)
                {
                    starPos = new Vector3(coll.extents.z, (coll.extents.w + coll.extents.y) / 2, 0);
                    p = getStar2();
                    p.set(starPos, getRandValue());
                    coll.particles.Add(p);
                    p = getStar2();
                    p.set(starPos + new Vector3(0, rad, 0), getRandValue());
                    coll.particles.Add(p);
                    p = getStar2();
                    p.set(starPos - new Vector3(0, rad, 0), getRandValue());
                    coll.particles.Add(p);
                }
                else if (side == 1)
                {
                    starPos = new Vector3(coll.extents.x, (coll.extents.w + coll.extents.y) / 2, 0);
                    p = getStar2();
                    p.set(starPos, getRandValue());
                    coll.particles.Add(p);
                    p = getStar2();
                    p.set(starPos + new Vector3(0, rad, 0), getRandValue());
                    coll.particles.Add(p);
                    p = getStar2();
                    p.set(starPos - new Vector3(0, rad, 0), getRandValue());
                    coll.particles.Add(p);
                }
                return;
            }
            else
                val = Random.Range(23, 25);
        }

        // val is either the first roll or, with no room at either side, a re-roll of 23 (column)
        // or 24 (single star).
        if (val >= 20 && val <= 23)
        {
            p = getStar2();
            p.set(starPos, getRandValue());
            coll.particles.Add(p);
            p = getStar2();
            p.set(starPos + new Vector3(0, rad, 0), getRandValue());
            coll.particles.Add(p);
            p = getStar2();
            p.set(starPos + new Vector3(0, rad * 2, 0), getRandValue());
            coll.particles.Add(p);
        }
        else
        {
            p = getStar2();
            p.set(starPos, getRandValue());
            coll.particles.Add(p);
        }
    }
    /// <summary>
    /// Tests every clump particle against a square of half-width twice the player's radius around
    /// the body; zeroing size hides a grabbed star in the same frame.
    /// </summary>
    public static void grabStars(int zone)
    {
        Vector3 pos = beanboy.bodybone.transform.position;
        for (int j = 0; j < particleClumps.Length; j++)
        {
            for (int i = 0; i < particleClumps[j].particles.Length; i++)
            {
                Vector3 p = particleClumps[j].particles[i].pos;
                if (Mathf.Abs(p.x - pos.x) < beanboy.radius * 2 && Mathf.Abs(p.y - pos.y) < beanboy.radius * 2 && particleClumps[j].particles[i].active)
                {
                    particleClumps[j].particles[i].active = false;
                    particleClumps[j].particles[i].size = 0;
                    registerStarGrab(particleClumps[j].particles[i]);
                }
            }
        }
    }
    /// <summary>
    /// Grabbed background stars are also parked, so nothing is left at the collider's spot.
    /// </summary>
    public static void grabStars2()
    {
        Vector3 pos = beanboy.bodybone.transform.position;
        for (int i = 0; i < particles2.Length; i++)
        {
            Vector3 p = particles2[i].pos;
                if (Mathf.Abs(p.x - pos.x) < beanboy.radius * 2 && Mathf.Abs(p.y - pos.y) < beanboy.radius * 2 && particles2[i].active)
                {
                    particles2[i].active = false;
                    particles2[i].size = 0;
                    registerStarGrab(particles2[i]);
                    particles2[i].pos = new Vector3(0, -100, 0);
                }
            }
        }
    /// <summary>
    /// Clump stars are placed and collected only while collisions report a fall all the way down
    /// with downward velocity. Otherwise the zones are cleared and those stars shrink away.
    /// Background stars are collected on every update.
    /// </summary>
    public static void update()
    {
        starScore.bounce();
        //Grab stars
        bool clear = false;
        if (collisions.IsFallingAllTheWayDown() && beanboy.velocity.y < 0)
        {
            if (!zoneFilled(getPlayerZone()))
                fillZone(getPlayerZone());
            grabStars(getPlayerZone());
        }else
        {
            clear = true;
            clearZones();
        }
        grabStars2();

        //Update display
        for (int i = 0; i < particles.Length; i++)
        {
            // Each frame without a fall multiplies size by .75, which falls below a tenth after 9
            // calls (.75^9 ≈ .075) and deactivates the star.
            if (clear)
                particles[i].scaleDown();
            if (particles[i].active)
            {
                rawParticles[i].position = particles[i].pos;
                rawParticles[i].size = particles[i].size;
                rawParticles[i].color = particles[i].col;

				// Drops 1000 per frame from at most 64000 and is set back to full before reaching
				// zero.
				particles[i].energy -= energy / 64;
                if (particles[i].energy <= 0)
                    particles[i].energy = energy;

                rawParticles[i].energy = particles[i].energy;
                if (particles[i].value > 1)
                {
                    starSparkle2.transform.position = particles[i].pos;
                    starSparkle2.Emit();
                }
            }
            else
            {
                rawParticles[i].position = new Vector3(0, -100, 0);
            }
        }
        for (int i = 0; i < particles2.Length; i++)
        {
            // Copied even for inactive stars so that the shrinking from scaleDown stays visible.
            rawParticles2[i].position = particles2[i].pos;
            rawParticles2[i].size = particles2[i].size;

            if (particles2[i].active)
            {
                rawParticles2[i].color = particles2[i].col;

				particles2[i].energy -= energy / 64;
                if (particles2[i].energy <= 0)
                    particles2[i].energy = energy;
                rawParticles2[i].energy = particles2[i].energy;
                if (particles2[i].value > 1)
                {
                    starSparkle.transform.position = particles2[i].pos;
                    starSparkle.Emit(1);
                }
            }
            else
            {
                particles2[i].scaleDown();
            }
        }

        grabStarAnimate();
        pe.particles = rawParticles;
        pe2.particles = rawParticles2;
    }
}

/// <summary>
/// A third of the foreground pool laid out across one band; zone -1 marks it as free.
/// </summary>
public class ParticleClump
{
    public int zone = -1;
    public ParticleData[] particles;

    /// <summary>
    /// Shared by every clump: while above zero, each fill uses the sine pattern and counts it down
    /// by one.
    /// </summary>
    public static int sineInx = 0;
    /// <summary>
    /// With zoneHeight 2, band z spans y from 2z - 1 to 2z + 1, just below the range 2z + 1 to 2z +
    /// 3 that getPlayerZone maps to z. For z 3 the player is between 7 and 9 and the stars between
    /// 5 and 7, so a falling player meets them.
    /// </summary>
    public void fillZone(int z)
    {
        if (z <= 0)
            return;
        zone = z;
        int curve = -1;
        if (sineInx <= 0)
        {
            // Patterns are 0 scattered, 1 sine wave, 2 three fixed columns, 3 three jittered
            // columns and 4 a snapped sine; choosing 1 starts a run of 1 to 3 more sine fills one
            // time in three.
            curve = Random.Range(0, 5);
            if (curve == 1 && Random.Range(0, 3) == 0)
            {
                sineInx = Random.Range(1, 4);
            }
        }
        else
        {
            curve = 1;
            sineInx--;
        }
        for (int i = 0; i < particles.Length; i++)
        {
            // x stays within half this width either side of 0.
            float width = Mathf.Abs(game.leftTower.extents.x - game.rightTower.extents.z) * .85f;
            float height = stars.zoneHeight;
            float x = Random.Range(-width / 2, width / 2);
            float y = zone * height - Random.Range(-height / 2, height / 2);
            if (curve == 1)
            {
                // One star in 20 keeps its random x and breaks up the wave.
                if (Random.Range(0, 20) != 0)
                    x = Mathf.Sin(y * 2) * (width / 2);
            }
            else if (curve == 2)
            {
                int side = Random.Range(0, 3);
                if (side == 0)
                    x = -width / 3;
                else if (side == 1)
                    x = width / 3;
                else
                    x = 0;
            }
            else if (curve == 3)
            {
                int side = Random.Range(-1, 2);
                x = side * width / 3;
                x += Random.Range(-width / 9, width / 9);
            }
            else if (curve == 4)
            {
                // sin(2y) * 1.5 almost always rounds to -1, 0 or 1, putting the star at the left
                // edge, centre or right edge of the width.
                x = (int)(Mathf.Round(Mathf.Sin(y * 2) * 1.5f)) * (width / 2);
            }
            particles[i].set(new Vector3(x, y, 0), stars.getRandValue(true));
        }
    }
}
public class ParticleData
{
    public Particle p;
    public Vector3 pos;
    public bool active;
    public float size;
    public int energy;
    public float origSize;
    public Color col;
    public int value = 1;

    public void scaleDown()
    {
        size *= .75f;
        if (size < origSize * .1)
        {
            active = false;
        }
    }
    /// <summary>
    /// The random energy start puts stars placed together at different points of update()'s energy
    /// cycle.
    /// </summary>
    public void set(Vector3 p, int v)
    {
        pos = p;
        active = true;
        size = origSize;
        energy = Random.Range(0, stars.energy);
        col = Color.white;
        value = v;
    }
}
