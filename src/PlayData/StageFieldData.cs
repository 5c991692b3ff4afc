using UnityEngine;
using System.Collections.Generic;

namespace PlayData {
	public enum FieldMapType {
		EndlessMap,
		DesignedMap,
		Circuit,
	}

	/// <summary>
	/// The stages' maps. A designed map is 4 ints a chip (type from 1, column, line, rotation); a
	/// circuit is 6 floats a chip (x, z, rotation, type from 0 or negative for none, checkpoint no or
	/// -1, must-pass flag). Props are 10 floats an object (x, height, z, rotx, rot, roty, scale x/y/z,
	/// type: 0 wall, 1 goal, 2 ball goal, 4 warp), then the player's start yaw if any.
	/// Special chips: 1 field, 2 pit, 3 magma, 4 railway, 5 pitch.
	/// </summary>
	public static class StageFieldData {
		public static FieldMapType GetFieldMapType(int stage) {
			if (stage <= 1) {
				return FieldMapType.EndlessMap;
			}
			if (stage == 4 || stage == 6) {
				return FieldMapType.Circuit;
			}
			return FieldMapType.DesignedMap;
		}

		// 特殊フィールドのチップを使うステージ
		public static bool IsSpecialField(int stage) {
			return stage == 2 || stage == 5 || stage == 7 || stage == 8;
		}

		public static object GetStageFieldMapData(int stage, out float[] props, out Color bg) {
			bg = new Color(0f, 0.6f, 1f);
			switch (stage) {
				case 2:		// 落とし穴
					props = Walls(-90, -90, 90, 90);
					return new int[] {
						1, 0, 0, 0,		1, -1, 0, 0,	1, 1, 0, 0,
						2, 0, 1, 0,		1, -1, 1, 0,	1, 1, 1, 0,
						1, 0, -1, 0,	2, -1, -1, 0,	2, 1, -1, 0,
					};
				case 3:		// ワープの迷宮: ワープ 1→2, 3→4 (戻りは逆)
					props = Join(Walls(-30, -30, 150, 30), new float[] {
						30, 2, 0,	0, 0, 0,	1, 4, 60,	0,
						90, 2, 0,	0, 0, 0,	1, 4, 60,	0,
						0, 0.5f, 20,	1, 0, 2,	6, 2, 6,	4,
						60, 0.5f, -20,	2, 0, 1,	6, 2, 6,	4,
						60, 0.5f, 20,	3, 0, 4,	6, 2, 6,	4,
						120, 0.5f, -20,	4, 0, 3,	6, 2, 6,	4,
						120, 1, 24,	0, 0, 0,	20, 2, 4,	1,
					});
					return new int[] { 1, 0, 0, 0,	1, 1, 0, 0,	1, 2, 0, 0 };
				case 5:		// サッカー
					props = Join(Walls(-30, -30, 30, 30), new float[] { 0, 1, 26,	0, 0, 0,	16, 3, 6,	2 });
					return new int[] { 5, 0, 0, 0 };
				case 7:		// マグマ
					bg = new Color(0.5f, 0.1f, 0f);
					props = Walls(-90, -90, 90, 90);
					return new int[] {
						1, 0, 0, 0,		3, -1, 0, 0,	1, 1, 0, 0,
						3, 0, 1, 0,		1, -1, 1, 0,	3, 1, 1, 0,
						1, 0, -1, 0,	1, -1, -1, 0,	3, 1, -1, 0,
					};
				case 8:		// 線路を渡ってゴールへ
					props = Join(Walls(-30, -30, 30, 210), new float[] { 0, 1, 200,	0, 0, 0,	60, 2, 4,	1 });
					return new int[] { 1, 0, 0, 0,	4, 0, 1, 0,	4, 0, 2, 0,	1, 0, 3, 0 };
				case 4:
					bg = new Color(0.2f, 0.6f, 0.2f);
					return Circuit(4, 3, out props);
				case 6:
					bg = new Color(0.2f, 0.6f, 0.2f);
					return Circuit(5, 3, out props);
			}
			props = new float[0];
			return null;
		}

		// 外周の壁（rotx -1 で見えない）
		static float[] Walls(float x0, float z0, float x1, float z1) {
			float cx = (x0 + x1) / 2f;
			float cz = (z0 + z1) / 2f;
			return new float[] {
				cx, 2, z0,	-1, 0, 0,	x1 - x0, 4, 1,	0,
				cx, 2, z1,	-1, 0, 0,	x1 - x0, 4, 1,	0,
				x0, 2, cz,	-1, 0, 0,	1, 4, z1 - z0,	0,
				x1, 2, cz,	-1, 0, 0,	1, 4, z1 - z0,	0,
			};
		}

		static float[] Join(params float[][] parts) {
			List<float> all = new List<float>();
			foreach (float[] part in parts) {
				all.AddRange(part);
			}
			return all.ToArray();
		}

		/// <summary>
		/// A ring of chips round a walled infield, run anticlockwise from (0,0) facing +x: the
		/// checkpoints are numbered on the way, the corners must be passed, every other chip has cheese.
		/// </summary>
		static float[] Circuit(int cols, int lines, out float[] props) {
			float size = WorldData.GlobalParams.mapChipSizeSmall;
			List<float> map = new List<float>();
			int x = 0, z = 0, dx = 1, dz = 0;
			for (int no = 0; no < 2 * (cols + lines) - 4; no++) {
				bool corner = (x == 0 || x == cols - 1) && (z == 0 || z == lines - 1);
				map.AddRange(new float[] { x * size, z * size, 0, no % 2, no, corner ? 1 : 0 });
				if (x + dx < 0 || x + dx >= cols || z + dz < 0 || z + dz >= lines) {
					int turn = dx;
					dx = -dz;
					dz = turn;
				}
				x += dx;
				z += dz;
			}
			float right = (cols - 1) * size, top = (lines - 1) * size;
			props = Join(Walls(-size / 2, -size / 2, right + size / 2, top + size / 2),
				new float[] { right / 2, 2, top / 2,	0, 0, 0,	right - size, 4, top - size,	0,	90 });
			return map.ToArray();
		}
	}
}
