/*
 * Builds and caches a precomputed table for a curve element. ToTree asks the element's curve for
 * the metadata entry stored under sharedName, and PowerTableBuilder supplies a new table when the
 * cached entry is missing or too small. The table holds the combinations of width derived
 * elements, one entry for each subset of them.
 */
using System.Text;
using System.Windows.Forms;

namespace DorviLor
{
	internal sealed class ExpressionFactory
	{
		public ExpressionFactory()
		{
		}
		public static readonly string sharedName = ObfuscatedStringCache.GetString(667311149);
		/// <summary>
		/// Uses afeo on the field modulus when the curve has one, and otherwise the field size in
		/// bits plus one.
		/// </summary>
		public static int GetLevelCount(CurvePoint curve)
		{
			CoordinatePoint modulus = curve.GetFieldModulus();
			if (modulus != null)
			{
				return modulus.afeo();
			}
			return curve.GetFieldSizeBits() + 1;
		}
		public static TreeNode AsCezOrNull(ITreeNode node)
		{
			return (object)node as TreeNode;
		}
		public static TreeNode ToTree(ITreeElement element)
		{
			return (TreeNode)(object)element.__n39290dc2eb190c2d23e7d05e().GetOrAddMetadataEntry(element, sharedName, new ExpressionFactory.PowerTableBuilder(element));
		}
		private sealed class PowerTableBuilder : ITreeBuilder
		{
			private readonly ITreeElement element;
			internal PowerTableBuilder(ITreeElement element)
			{
				this.element = element;
			}
			public ITreeNode Build(ITreeNode node)
			{
				ITreeElement[] powers;
				int width;
				ITreeElement[] table;
				int i;
				int level;
				int index;
				CurvePoint curve;
				int tableSize;
				int step;
				TreeNode existing = (object)node is TreeNode ? (TreeNode)(object)node : null;
				curve = element.__n39290dc2eb190c2d23e7d05e();
				int bits = ExpressionFactory.GetLevelCount(curve);
				// Example: a 256-bit size gives width 6, a table size of 64 and a stride of (256 +
				// 5) / 6 = 43. A 224-bit size gives width 5, a size of 32 and a stride of 45.
				width = bits > 250 ? 6 : 5;
				tableSize = 1 << width;
				// A cached node is reused when its capacity is at least the table size needed
				// here.
				if (HasCapacity(existing, tableSize))
				{
					return existing;
				}
				int stride = (bits + width - 1) / width;
				// Slot width holds one extra element derived from the first two; it is stored on
				// the result separately from the table.
				powers = new ITreeElement[width + 1];
				powers[0] = element;
				for (i = 1; i < width; i++)
				{
					powers[i] = powers[i - 1].__n420327fdb886357ccc399fb1(stride);
				}
				powers[width] = powers[0].__n9e74b3d53ba67d4d17b24171(powers[1]);
				curve.__n7220cd395550cd0dccac41a8(powers);
				table = new ITreeElement[tableSize];
				table[0] = powers[0];
				// Entry index is built from entry index - step combined with powers[level], so the
				// set bits of each index pick the powers it contains. For width 2: level 1 fills
				// table[2] from table[0], then level 0 fills table[1] from table[0] and table[3]
				// from table[2].
				for (level = width - 1; level >= 0; level--)
				{
					ITreeElement power = powers[level];
					step = 1 << level;
					index = step;
					while (index < tableSize)
					{
						table[index] = table[index - step].__nf214c0552a9ffa3527e8314f(power);
						index = index + (step << 1);
					}
				}
				curve.__n7220cd395550cd0dccac41a8(table);
				TreeNode result = new TreeNode();
				result.__n6b388ae59900f00de6b71d1d(curve.__nf37ac380add2170673b906d4(table, 0, table.Length));
				result.__nd6da3a24cd2b3314efcbc4f7(powers[width]);
				result.__ncad66ec37940a0817e23313f(width);
				return result;
			}
			private bool HasCapacity(TreeNode node, int size)
			{
				return node != null && IsLargeEnough(node.__n6243dfe9436e0669728c1831(), size);
			}
			private bool IsLargeEnough(TreeCapacity capacity, int size)
			{
				// A null capacity counts as too small, and an equal size is enough.
				return capacity != null && !(capacity.__n613ee1c5d03cdfd967c7ff3a() < size);
			}
		}
	}
}
