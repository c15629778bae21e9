/*
 * Reads a level file into a 32×16×32 tile grid and draws it as voxel prefabs. It can also cut a
 * slab out along one axis, or undo the last cut. Start loads the grid and draws all of it, putting
 * the player on the start tile. ShiftX, ShiftY, ShiftZ and RevertMap change the grid in place and
 * redraw the player's side at once. They also set the shift fields, and FixedUpdate then redraws
 * the other side one layer at a time, placing a bend zone at each new layer. While those fields
 * mark a redraw in progress, further cuts and undos are refused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Class for parsing a level file and building a voxel-based level
/// </summary>
public class LevelLoader : MonoBehaviour {
	
	/// <summary>
	/// Static, so the level number survives scene reloads; it picks which level file
	/// LoadMapFromFile reads.
	/// </summary>
	public static int LEVEL_NUM = 1;
	public static int LAST_LEVEL = 9;
	
	private const int MAP_WIDTH = 32;
	private const int MAP_HEIGHT = 16;
	private const int MAP_DEPTH = 32;
	
	public GameObject VoxelPrefab;
	public Transform BendZonePrefab;
	public Transform Player; // used for moving the player to the start locaion
	public Transform TurretPrefab;
	public Transform GunPrefab;
	public Transform EndPrefab;
	public Material GreyTileMaterial; // material for regular tiles
	public Material BloodyTileMaterial; // material for bloody tiles
	public Material CrackedTileMaterial; // material for cracked tiles
	public Material LightTileMaterial; // material for light tiles
	public Material BendTileMaterial; // material for bendy lines in the level
	public Material StartTileMaterial; // material for the start tile
	public Material HelpTileMaterial;
	public Transform FPSCamera;
	
	/// <summary>
	/// Set by LoadMapFromFile when it reads a gun tile; Start turns it into GUN_AQUIRED.
	/// </summary>
	private bool LEVEL_HAS_GUN = false;
	/// <summary>
	/// Static and shared with PlayerScript, which sets it when the gun is picked up; while it is
	/// true, UpdateLevel draws no gun.
	/// </summary>
	public static bool GUN_AQUIRED = false;
	/// <summary>
	/// Chooses between the user level folder on disk and the built-in level resources.
	/// </summary>
	public static bool USER_MODE = false;
	
	private enum Axis : byte {X, Y, Z, NONE};
	/// <summary>
	/// NONE means no layer-by-layer redraw is running, and only then do the shift methods and
	/// RevertMap accept a request.
	/// </summary>
	private Axis shiftAxis = Axis.NONE; // current axis of shift
	private int currentShiftIndex; // current layer in progress
	/// <summary>
	/// True when FixedUpdate draws layers upward from currentShiftIndex toward the map edge, false
	/// when it draws downward toward 0.
	/// </summary>
	private bool shiftAscending;
	private int levelUpdateCounter; // how many frames until we visualize the next layer
	private enum Tiles : byte { EMPTY, // air
								GREY, // regular floor
								BLOOD, // bloody floor
								CRACK, // cracked floor
								LIGHT, // light floor
								END, // ender
								HELP, // help block
								START, // starting block
								BEND, // bendable block
								GUN, // gun block
								TURRET // turret block 
								};
	
	/// <summary>
	/// Indexed [x,y,z] with x below 32, y below 16 and z below 32; a cell's index is also the world
	/// position of its voxel.
	/// </summary>
	private Tiles[,,] map; // 3D map
	private Stack<Tiles[,,]> history; // used for reverting the level
	/// <summary>
	/// Pushed alongside history by each shift and popped alongside it by RevertMap, so both stacks
	/// keep the same depth. The cut axis holds the lower layer index, the other two axes hold -1,
	/// and w holds how many layers were removed.
	/// </summary>
	private Stack<Vector4> planeHistory; // keep track of which parts were cut along each axis
	
	/// <summary>
	/// Holds each drawn voxel, turret and end marker, as a GameObject or a Transform depending on
	/// the prefab field's type, so a full redraw can destroy them.
	/// </summary>
	private List<Object> voxels; // list of voxels which compose the current rendered voxel world

	void Start ()
	{
		map = new Tiles[MAP_WIDTH,MAP_HEIGHT,MAP_DEPTH];
		voxels = new List<Object>();
		
		history = new Stack<Tiles[,,]>();
		planeHistory = new Stack<Vector4>();
		
		// Loading must finish before the gun flag is read and before the first draw.
		LoadMapFromFile();
		// A level with no gun tile counts as already having the gun.
		if(LEVEL_HAS_GUN)
			GUN_AQUIRED = false;
		else
			GUN_AQUIRED = true;
		// Draws the whole grid and, through updatePlayer, moves the player above the start tile.
		UpdateLevel(Axis.NONE, 0, 0, true);
		Debug.Log(LEVEL_NUM);
		
		Screen.lockCursor = true;
		Screen.showCursor = false;
	}
	
	/// <summary>
	/// Copies cell by cell, so the snapshot pushed to history keeps its contents when the shift
	/// methods then rewrite map in place.
	/// </summary>
	Tiles[,,] CloneMap() {
		Tiles[,,] clone = new Tiles[MAP_WIDTH,MAP_HEIGHT,MAP_DEPTH];
		for (int x = 0; x < MAP_WIDTH; x++)
			for (int y = 0; y < MAP_HEIGHT; y++)
				for (int z = 0; z < MAP_DEPTH; z++)
					clone[x,y,z] = map[x,y,z];
		return clone;
	}
	
	/// <summary>
	/// Undoes the most recent cut by restoring its snapshot. A player beyond the cut is moved back
	/// by the removed width so they stay on the same tiles. Returns false while a redraw runs or
	/// when there is nothing to undo.
	/// </summary>
	public bool RevertMap() {
		if (shiftAxis != Axis.NONE) return false;
		
		if (history.Count > 0) {
			map = history.Pop(); // revert the level data
			Vector4 plane = planeHistory.Pop(); // info about the cut
			
			Vector3 pos = Player.transform.position;
			
			// Example for a cut with lower 4 and w 3: a player at x 6 passes 6 - 0.5 >= 4 and
			// moves to x 9. Layers 8 to 31 are drawn at once, then FixedUpdate restores layers 7
			// down to 0. A player at x 2 instead gets layers 0 to 4 at once and layers 5 up to 31
			// afterwards.
			if (plane.x >= 0) {
				if (pos.x - 0.5f >= plane.x) {
					pos.x += plane.w;
					Player.transform.position = pos;
					UpdateLevel(Axis.X, (int)plane.x+1+(int)plane.w, MAP_WIDTH);
					shiftAxis = Axis.X;
					currentShiftIndex = (int)plane.x+1+(int)plane.w;
					shiftAscending = false;
				} else {
					UpdateLevel(Axis.X, 0, (int)plane.x+1);
					shiftAxis = Axis.X;
					currentShiftIndex = (int)plane.x+1;
					shiftAscending = true;
				}
			}
			else if (plane.y >= 0) {
				if (pos.y - 0.5f >= plane.y) {
					pos.y += plane.w;
					Player.transform.position = pos;
					UpdateLevel(Axis.Y, (int)plane.y+1+(int)plane.w, MAP_HEIGHT);
					shiftAxis = Axis.Y;
					currentShiftIndex = (int)plane.y+1+(int)plane.w;
					shiftAscending = false;
				} else {
					UpdateLevel(Axis.Y, 0, (int)plane.y+1);
					shiftAxis = Axis.Y;
					currentShiftIndex = (int)plane.y+1;
					shiftAscending = true;
				}
			}
			else if (plane.z >= 0) {
				if (pos.z - 0.5f >= plane.z) {
					pos.z += plane.w;
					Player.transform.position = pos;
					UpdateLevel(Axis.Z, (int)plane.z+1+(int)plane.w, MAP_DEPTH);
					shiftAxis = Axis.Z;
					currentShiftIndex = (int)plane.z+1+(int)plane.w;
					shiftAscending = false;
				} else {
					UpdateLevel(Axis.Z, 0, (int)plane.z+1);
					shiftAxis = Axis.Z;
					currentShiftIndex = (int)plane.z+1;
					shiftAscending = true;
				}
			}
		} else return false;
		
		return true;
	}
	
	/// <summary>
	/// Cuts a portion of level out along the X axis and shifts the remainder together
	/// </summary>
	public bool ShiftX(int lower, int upper) {
		if (shiftAxis != Axis.NONE) return false;
		
		// At least one layer must lie strictly between lower and upper, since those two boundary
		// layers are kept.
		if (upper - lower < 2 || lower > upper) return false;
		
		// Refuses when the player stands inside the slab to be removed, strictly between lower +
		// 0.5 and upper - 0.5.
		if (Player.transform.position.x < upper - 0.5f && Player.transform.position.x > lower + 0.5f) return false;
		
		// The snapshot is taken before the grid changes, so RevertMap gets the pre-cut level back.
		history.Push(CloneMap());
		
		planeHistory.Push(new Vector4(lower,-1,-1,upper-lower-1));
		
		// With lower 4 and upper 8 the offset is 3. Layers 5 to 7 are cleared, and each layer from
		// 8 up is copied 3 lower before it is cleared. So layer 8 lands at 5, next to layer 4, and
		// layers 29 to 31 end up empty. Going up in x means each target was already visited and
		// cleared before it is written.
		for (int x = lower+1; x < MAP_WIDTH; x++)
			for (int y = 0; y < MAP_HEIGHT; y++)
				for (int z = 0; z < MAP_DEPTH; z++) {
					int offset = upper - lower - 1;
					if (x >= upper)
						map[x-offset,y,z] = map[x,y,z];
					map[x,y,z] = Tiles.EMPTY;
				}
		
		// A player on the far side (integer x at least upper - 1) moves down with their tiles.
		// That side is then redrawn at once from lower + 1, and FixedUpdate reveals layers lower
		// down to 0. Otherwise the near side up to lower is redrawn and the rest appears layer by
		// layer going up. UpdateLevel clears every voxel first, so the other side is hidden until
		// FixedUpdate redraws it.
		if ((int)Player.transform.position.x >= upper - 1) {
			Vector3 pos = Player.transform.position;
			pos.x -= upper - lower - 1;
			Player.transform.position = pos;
			UpdateLevel(Axis.X, lower+1, MAP_WIDTH);
			shiftAxis = Axis.X;
			currentShiftIndex = lower+1;
			shiftAscending = false;
		} else {
			UpdateLevel(Axis.X, 0, lower+1);
			shiftAxis = Axis.X;
			currentShiftIndex = lower+1;
			shiftAscending = true;
		}
		
		return true;
	}
	
	/// <summary>
	/// Cuts a portion of level out along the Y axis and shifts the remainder together
	/// </summary>
	public bool ShiftY(int lower, int upper) {
		if (shiftAxis != Axis.NONE) return false;
		
		// Same rules and arithmetic as ShiftX, applied along y with MAP_HEIGHT as the limit.
		if (upper - lower < 2 || lower > upper) return false;
		
		if (Player.transform.position.y < upper - 0.5f && Player.transform.position.y > lower + 0.5f) return false;
		
		history.Push(CloneMap());
		
		planeHistory.Push(new Vector4(-1,lower,-1,upper-lower-1));
		
		for (int x = 0; x < MAP_WIDTH; x++)
			for (int y = lower+1; y < MAP_HEIGHT; y++)
				for (int z = 0; z < MAP_DEPTH; z++) {
					int offset = upper - lower - 1;
					if (y >= upper)
						map[x,y-offset,z] = map[x,y,z];
					map[x,y,z] = Tiles.EMPTY;
				}
		
		if ((int)Player.transform.position.y >= upper - 1) {
			Vector3 pos = Player.transform.position;
			pos.y -= upper - lower - 1;
			Player.transform.position = pos;
			UpdateLevel(Axis.Y, lower+1, MAP_HEIGHT);
			shiftAxis = Axis.Y;
			currentShiftIndex = lower+1;
			shiftAscending = false;
		} else {
			UpdateLevel(Axis.Y, 0, lower+1);
			shiftAxis = Axis.Y;
			currentShiftIndex = lower+1;
			shiftAscending = true;
		}
		
		return true;
	}
	
	/// <summary>
	/// Cuts a portion of level out along the Z axis and shifts the remainder together
	/// </summary>
	public bool ShiftZ(int lower, int upper) {
		if (shiftAxis != Axis.NONE) return false;
		
		// Same rules and arithmetic as ShiftX, applied along z with MAP_DEPTH as the limit.
		if (upper - lower < 2 || lower > upper) return false;
		
		if (Player.transform.position.z < upper - 0.5f && Player.transform.position.z > lower +0.5f) return false;
		
		history.Push(CloneMap());
		
		planeHistory.Push(new Vector4(-1,-1,lower,upper-lower-1));
		
		for (int x = 0; x < MAP_WIDTH; x++)
			for (int y = 0; y < MAP_HEIGHT; y++)
				for (int z = lower+1; z < MAP_DEPTH; z++) {
					int offset = upper - lower - 1;
					if (z >= upper)
						map[x,y,z-offset] = map[x,y,z];
					map[x,y,z] = Tiles.EMPTY;
				}
		
		if ((int)Player.transform.position.z >= upper - 1) {
			Vector3 pos = Player.transform.position;
			pos.z -= upper - lower - 1;
			Player.transform.position = pos;
			UpdateLevel(Axis.Z, lower+1, MAP_DEPTH);
			shiftAxis = Axis.Z;
			currentShiftIndex = lower+1;
			shiftAscending = false;
		} else {
			UpdateLevel(Axis.Z, 0, lower+1);
			shiftAxis = Axis.Z;
			currentShiftIndex = lower+1;
			shiftAscending = true;
		}
		
		return true;
	}

	/// <summary>
	/// Attempts to load the file defining the next level in the series
	/// </summary>
	void LoadMapFromFile() {
		// Both sources give a text reader over the same line format.
		StreamReader s;
		if (USER_MODE)
			s = new StreamReader(Application.dataPath + "/user_levels/level" + LEVEL_NUM + ".cko");
		else {
			TextAsset asset = Resources.Load("levels/level" + LEVEL_NUM) as TextAsset;
			MemoryStream stream = new MemoryStream(asset.bytes);
			s = new StreamReader(stream);
		}
		// A line that fails to parse, or lies outside the map, still closes the file.
		try {
			// Two header lines are skipped, the third gives the voxel count, and three more are
			// skipped before the voxel lines start.
			s.ReadLine();
			s.ReadLine();
			int ct = int.Parse(s.ReadLine());
			s.ReadLine();
			s.ReadLine();
			s.ReadLine();
			// Reads at most ct voxel lines, and stops early at end of file.
			for (int i = 0; i < ct; i++) {
				string str = s.ReadLine();
				if (str == null) break;
				string[] data = str.Split(' ');
				// Each voxel line holds x, y, z and a color string separated by single spaces. 100
				// is subtracted from each coordinate, so the line "105 100 110 …" fills
				// map[5,0,10].
				int x = int.Parse(data[0]) - 100;
				int y = int.Parse(data[1]) - 100;
				int z = int.Parse(data[2]) - 100;
				string color = data[3];
				// The color string alone picks the tile kind, and any string not listed becomes
				// GREY. A later line for the same cell overwrites the earlier one.
				if (color == "ffff0000")
					map[x,y,z] = Tiles.LIGHT;
				else if (color == "ff00ff00")
					map[x,y,z] = Tiles.START;
				else if (color == "ff0000ff")
					map[x,y,z] = Tiles.BEND;
				else if (color == "ffffff00")
					map[x,y,z] = Tiles.END;
				else if (color == "ff00ffff")
					map[x,y,z] = Tiles.TURRET;
				else if (color == "ffff00ff") {
					map[x,y,z] = Tiles.GUN;
					LEVEL_HAS_GUN = true;
					Debug.Log("level has gun");
				}
				else if (color == "ff6e6e6e")
					map[x,y,z] = Tiles.CRACK;
				else if (color == "ff000000")
					map[x,y,z] = Tiles.HELP;
				else if (color == "ff800000")
					map[x,y,z] = Tiles.BLOOD;
				else
					map[x,y,z] = Tiles.GREY;
			}
		} finally {
			s.Close();
		}
	}
	
	/// <summary>
	/// Builds the voxel world from the set of voxel tile prefabs in the scene
	/// </summary>
	bool UpdateLevel(Axis axis, int lower, int upper, bool updatePlayer = false, bool clear = true) {
		bool result = false;
		
		// FixedUpdate passes clear as false, so each new layer is added to those already drawn.
		if(clear) {
			foreach(Object obj in voxels) {
				// Transform-typed prefabs give Transform instances, so their whole GameObject is
				// destroyed, not just the component.
				if (obj is Transform)
					Destroy(((Transform)obj).gameObject);
				else
					Destroy(obj);
			}
			voxels.Clear();
		}
		
		// Example: Axis.Y with lower 3 and upper 4 walks x 0 to 31, y 3 only, and z 0 to 31.
		int width = (axis != Axis.X ? MAP_WIDTH : upper);
		int height = (axis != Axis.Y ? MAP_HEIGHT : upper);
		int depth = (axis != Axis.Z ? MAP_DEPTH : upper);
		int xInd = axis != Axis.X ? 0 : lower;
		int yInd = axis != Axis.Y ? 0 : lower;
		int zInd = axis != Axis.Z ? 0 : lower;
		for (int x = xInd; x < width; x++) {
			for (int y = yInd; y < height; y++) {
				for (int z = zInd; z < depth; z++) {
					Object tmp;
					switch (map[x,y,z]) {
						case Tiles.END: 
							tmp = Instantiate(VoxelPrefab, new Vector3(x,y,z), Quaternion.identity);
							voxels.Add(tmp);
							((GameObject)tmp).transform.tag = "ender";
							((GameObject)tmp).collider.isTrigger = true;
							((GameObject)tmp).renderer.material = StartTileMaterial;
							Light[] ltmp = ((GameObject)tmp).GetComponentsInChildren<Light>();
							
							// A child light is switched on only when its world position is inside
							// the grid on an empty cell. Lights that would sit inside a
							// neighbouring solid tile are left unchanged; the same test recurs for
							// START, LIGHT and BEND.
							foreach (Light l in ltmp) {
								Vector3 vtmp = l.transform.position;
								if ((int) vtmp.x >= 0 && (int) vtmp.x < MAP_WIDTH &&
								    (int) vtmp.y >= 0 && (int) vtmp.y < MAP_HEIGHT &&
									(int) vtmp.z >= 0 && (int) vtmp.z < MAP_DEPTH &&
									map[(int) vtmp.x, (int) vtmp.y, (int) vtmp.z] == Tiles.EMPTY)
								{
									l.enabled = true;
									l.color = new Color(0.5f,0.5f,1);
								}
							}
							// Stacks end markers upward from the cell above. It stops at the top
							// of the grid or after the first non-empty cell, which still gets a
							// marker.
							for (int checkY = y+1; checkY < MAP_HEIGHT; checkY++) {
								tmp = Instantiate(EndPrefab,new Vector3(x,checkY,z),Quaternion.identity);
								((Transform)tmp).transform.localEulerAngles = new Vector3(-90,0,0);
								voxels.Add(tmp);
								if (map[x,checkY,z] != Tiles.EMPTY) break;
							}
							result = true;
							break;
						case Tiles.TURRET:
							// Turrets receive the player and camera they need, and do not set
							// result.
							tmp = Instantiate(TurretPrefab, new Vector3(x,y,z), Quaternion.identity);
							((Transform)tmp).gameObject.GetComponentInChildren<TurretScript>().SetPlayer(Player);
							((Transform)tmp).gameObject.GetComponentInChildren<TurretScript>().SetCamera(FPSCamera);
							voxels.Add(tmp);
							break;
						case Tiles.GUN:
							if (GUN_AQUIRED) break;
							tmp = Instantiate(GunPrefab, new Vector3(x,y,z), Quaternion.identity);
							break;
						case Tiles.START:
							// Only the first full draw from Start passes updatePlayer, placing the
							// player two units above the start tile.
							if (updatePlayer)
								Player.transform.position = new Vector3(x,y+2,z);
							
							tmp = Instantiate(VoxelPrefab, new Vector3(x,y,z), Quaternion.identity);
							voxels.Add(tmp);
							((GameObject)tmp).renderer.material = StartTileMaterial;
							
							ltmp = ((GameObject)tmp).GetComponentsInChildren<Light>();
							
							foreach (Light l in ltmp) {
								Vector3 vtmp = l.transform.position;
								if ((int) vtmp.x >= 0 && (int) vtmp.x < MAP_WIDTH &&
								    (int) vtmp.y >= 0 && (int) vtmp.y < MAP_HEIGHT &&
									(int) vtmp.z >= 0 && (int) vtmp.z < MAP_DEPTH &&
									map[(int) vtmp.x, (int) vtmp.y, (int) vtmp.z] == Tiles.EMPTY)
								{
									l.enabled = true;
									l.color = new Color(1,1,0.5f);
								}
							}
							result = true;
							break;
						case Tiles.LIGHT: 
							tmp = Instantiate(VoxelPrefab, new Vector3(x,y,z), Quaternion.identity);
							voxels.Add(tmp);
							((GameObject)tmp).renderer.material = LightTileMaterial;
							ltmp = ((GameObject)tmp).GetComponentsInChildren<Light>();
							foreach (Light l in ltmp) {
								Vector3 vtmp = l.transform.position;
								if ((int) vtmp.x >= 0 && (int) vtmp.x < MAP_WIDTH &&
								    (int) vtmp.y >= 0 && (int) vtmp.y < MAP_HEIGHT &&
									(int) vtmp.z >= 0 && (int) vtmp.z < MAP_DEPTH &&
									map[(int) vtmp.x, (int) vtmp.y, (int) vtmp.z] == Tiles.EMPTY)
									l.enabled = true;
							}
							result = true;
							break;
						case Tiles.GREY: 
							tmp = Instantiate(VoxelPrefab, new Vector3(x,y,z), Quaternion.identity);
							voxels.Add(tmp);
							((GameObject)tmp).renderer.material = GreyTileMaterial;
							result = true;
							break;
						case Tiles.CRACK: 
							tmp = Instantiate(VoxelPrefab, new Vector3(x,y,z), Quaternion.identity);
							voxels.Add(tmp);
							((GameObject)tmp).renderer.material = CrackedTileMaterial;
							result = true;
							break;
						case Tiles.HELP: 
							tmp = Instantiate(VoxelPrefab, new Vector3(x,y,z), Quaternion.identity);
							voxels.Add(tmp);
							((GameObject)tmp).renderer.material = HelpTileMaterial;
							result = true;
							break;
						case Tiles.BLOOD:
							tmp = Instantiate(VoxelPrefab, new Vector3(x,y,z), Quaternion.identity);
							voxels.Add(tmp);
							((GameObject)tmp).renderer.material = BloodyTileMaterial;
							result = true;
							break;
						case Tiles.BEND:
							tmp = Instantiate(VoxelPrefab, new Vector3(x,y,z), Quaternion.identity);
							voxels.Add(tmp);
							((GameObject)tmp).transform.tag = "bender";
							((GameObject)tmp).renderer.material = BendTileMaterial;
							ltmp = ((GameObject)tmp).GetComponentsInChildren<Light>();
							foreach (Light l in ltmp) {
								Vector3 vtmp = l.transform.position;
								if ((int) vtmp.x >= 0 && (int) vtmp.x < MAP_WIDTH &&
								    (int) vtmp.y >= 0 && (int) vtmp.y < MAP_HEIGHT &&
									(int) vtmp.z >= 0 && (int) vtmp.z < MAP_DEPTH &&
									map[(int) vtmp.x, (int) vtmp.y, (int) vtmp.z] == Tiles.EMPTY)
								{
									l.enabled = true;
									l.color = new Color(1,0.5f,0.5f);
								}
							}
							result = true;
							break;
					}
					
				}
			}
		}
		return result;
	}
	
	void FixedUpdate() {
		bool updating = false;
		bool result = false;
		// Lets one step through every ninth fixed update: calls that see 0 to 7 return, and the
		// one that sees 8 goes on and resets the counter.
		if (levelUpdateCounter++ < 8) return; // don't update the level every frame
		levelUpdateCounter = 0;
		
		if (shiftAxis == Axis.X) {
			// Going up, layer currentShiftIndex is drawn and a thin bend zone is placed on its
			// lower face. For example, drawing layer 5 puts the zone at x 4.5. The zone spans 128
			// units on the other axes, centred at 8 and 16 after integer division.
			if (shiftAscending && currentShiftIndex < MAP_WIDTH) {
				result = UpdateLevel(Axis.X, currentShiftIndex, currentShiftIndex + 1,false,false);
				currentShiftIndex++;
				updating = true;
				
				Transform bender = ((Transform)Instantiate(BendZonePrefab, new Vector3(currentShiftIndex-1.5f,MAP_HEIGHT/2,MAP_DEPTH/2),Quaternion.identity));
				bender.GetComponent<BendZoneScript>().transform.localScale = new Vector3(0.1f,128,128);
			} else if (!shiftAscending && currentShiftIndex > 0) {
				result = UpdateLevel(Axis.X, currentShiftIndex - 1, currentShiftIndex, false,false);
				currentShiftIndex--;
				updating = true;
				
				Transform bender = ((Transform)Instantiate(BendZonePrefab, new Vector3(currentShiftIndex+0.5f,MAP_HEIGHT/2,MAP_DEPTH/2),Quaternion.identity));
				bender.GetComponent<BendZoneScript>().transform.localScale = new Vector3(0.1f,128,128);
			}
		}
		
		// Y and Z follow the X pattern with their own limits and zone orientation.
		if (shiftAxis == Axis.Y) {
			if (shiftAscending && currentShiftIndex < MAP_HEIGHT) {
				result = UpdateLevel(Axis.Y, currentShiftIndex, currentShiftIndex + 1,false,false);
				currentShiftIndex++;
				updating = true;
				
				Transform bender = ((Transform)Instantiate(BendZonePrefab, new Vector3(MAP_WIDTH/2,currentShiftIndex-1.5f,MAP_DEPTH/2),Quaternion.identity));
				bender.GetComponent<BendZoneScript>().transform.localScale = new Vector3(128,0.1f,128);
			} else if (!shiftAscending && currentShiftIndex > 0) {
				result = UpdateLevel(Axis.Y, currentShiftIndex - 1, currentShiftIndex, false,false);
				currentShiftIndex--;
				updating = true;
				
				Transform bender = ((Transform)Instantiate(BendZonePrefab, new Vector3(MAP_WIDTH/2,currentShiftIndex+0.5f,MAP_DEPTH/2),Quaternion.identity));
				bender.GetComponent<BendZoneScript>().transform.localScale = new Vector3(128,0.1f,128);
			}
		}
		
		if (shiftAxis == Axis.Z) {
			if (shiftAscending && currentShiftIndex < MAP_DEPTH) {
				result = UpdateLevel(Axis.Z, currentShiftIndex, currentShiftIndex + 1,false,false);
				currentShiftIndex++;
				updating = true;
				
				Transform bender = ((Transform)Instantiate(BendZonePrefab, new Vector3(MAP_WIDTH/2,MAP_HEIGHT/2,currentShiftIndex-1.5f),Quaternion.identity));
				bender.GetComponent<BendZoneScript>().transform.localScale = new Vector3(128,128,0.1f);
			} else if (!shiftAscending && currentShiftIndex > 0) {
				result = UpdateLevel(Axis.Z, currentShiftIndex - 1, currentShiftIndex, false,false);
				currentShiftIndex--;
				updating = true;
				
				Transform bender = ((Transform)Instantiate(BendZonePrefab, new Vector3(MAP_WIDTH/2,MAP_HEIGHT/2,currentShiftIndex+0.5f),Quaternion.identity));
				bender.GetComponent<BendZoneScript>().transform.localScale = new Vector3(128,128,0.1f);
			}
		}
		
		// Once the index reaches the map edge or 0, no layer is drawn. The shift then ends, new
		// cuts and undos are accepted again, and the shake stops.
		if (!updating) {
			shiftAxis = Axis.NONE;
			FPSCamera.GetComponent<CustomMouseLook>().IsShaking = false;
		} else {
			// The camera shakes while solid layers are appearing. A layer that draws no solid tile
			// only stops the shake; the rebuild goes on to the map's edge.
			if (result)
				FPSCamera.GetComponent<CustomMouseLook>().IsShaking = true;
			else
				FPSCamera.GetComponent<CustomMouseLook>().IsShaking = false;
		}
	}
}
