/*
 * Decodes compact byte assets into Unity meshes and shares each decoded mesh among the objects
 * using it. Unpack checks a cache keyed by asset and mirror flag. On a miss, BytesConvertToMesh
 * reads a header, optional bind poses and a run of parts, each with quantized vertices, optional
 * bone weights, gradient uv data and local triangles, then merges them into one mesh on the
 * object. Every reader advances the shared static cursor bIndex, so fields must be read in stored
 * order, one decode at a time. Decrement releases a use and drops the entry when its count falls
 * to zero.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MeshUnParser
{
    /// <summary>
    /// Cache entry holding a decoded mesh and how many objects currently share it; the one-argument
    /// constructor counts the first user.
    /// </summary>
    public class MeshNum
    {
        public MeshNum(Mesh m)
        {
            mesh = m;
            num = 1;
        }
        public MeshNum(Mesh m, int num)
        {
            mesh = m;
            this.num = num;
        }
        public Mesh mesh;
        public int num;
    }
    /// <summary>
    /// Cache key. Two keys are equal when they hold the same TextAsset reference and the same
    /// mirror flag, so an asset's plain and mirrored meshes are cached apart.
    /// </summary>
    public class LinkHash
    {
        public LinkHash(TextAsset text, bool mirror)
        {
            this.text = text;
            this.mirror = mirror;
        }

        public TextAsset text;
        public bool mirror;


        public override bool Equals(object obj)
        {
            LinkHash lh = (LinkHash)obj;
            if (lh == null) return false;
            return (lh.text == text) && (lh.mirror == this.mirror);
        }
        public override int GetHashCode()
        {
            // Adding 1 for mirrored keys keeps the plain and mirrored keys of one asset from
            // sharing a hash code.
            return text.GetHashCode() + ((mirror) ? 1 : 0);
        }
    }


    /// <summary>
    /// Per-part gradient state shared by ReadMeshPart and inverce2x2: vc is the gradient origin, vr
    /// and vu its axes (later replaced by their transformed form), and grad the value written to
    /// every uv2 entry of the part.
    /// </summary>
    static Vector2 vc, vr, vu, grad;
    /// <summary>
    /// Read position in the byte array being decoded; every reader below starts at it and moves it
    /// past what it consumed.
    /// </summary>
    static int bIndex;
    /// <summary>
    /// Decoded meshes by asset and mirror flag; created on first use by Unpack or Decrement.
    /// </summary>
    public static Dictionary<LinkHash, MeshNum> UnPackedMeshes;

    public static void Unpack(BytesLinkContainer blink)
    {
        LinkHash lh = new LinkHash(blink.link, blink.mirror);
        if (UnPackedMeshes == null)
            UnPackedMeshes = new Dictionary<LinkHash, MeshNum>();
        // Cache hit: count one more user and give this object the already-built mesh instead of
        // decoding again.
        if(UnPackedMeshes.ContainsKey(lh))
        {
            UnPackedMeshes[lh].num++;
            SetMesh(blink.transform, UnPackedMeshes[lh].mesh);
        }
        else
        {
            // Cache miss: decode straight onto the object, then read back the mesh it now holds.
            BytesConvertToMesh(blink);
            Mesh newMesh = GetMesh(blink.transform);
            // For a mirrored request the plain mesh is also cached under the non-mirrored key with
            // count 0, since no object holds it, while the object gets a mirrored copy counted as
            // one user.
            if (lh.mirror)
            {
                LinkHash standardKey = new LinkHash(lh.text, false);
                if(!UnPackedMeshes.ContainsKey(standardKey))
                    UnPackedMeshes.Add(standardKey, new MeshNum(newMesh, 0));
                Mesh mirrorMesh = MirrorMesh(newMesh);
                SetMesh(blink.transform, mirrorMesh);
                UnPackedMeshes.Add(lh, new MeshNum(mirrorMesh));
            }
            else if(newMesh != null)
                UnPackedMeshes.Add(lh, new MeshNum(newMesh));
        }
    }

    /// <summary>
    /// Builds a separate mesh reflected across x = 0; edits go to the arrays read from orig and are
    /// then assigned to the new mesh.
    /// </summary>
    public static Mesh MirrorMesh(Mesh orig)
    {
        Mesh mirrorMesh = new Mesh();
        Vector3[] newVert = orig.vertices;
        int[] newTri = orig.triangles;
        for (int i = 0; i < newVert.Length; i++)
        {
            Vector3 lv = newVert[i];
            lv.x = -lv.x;
            newVert[i] = lv;
        }
        // Negating x flips triangle winding, so swapping each triangle's second and third index
        // keeps the same side as front face; for example (0,1,2) becomes (0,2,1).
        for (int i = 0; i < newTri.Length; i += 3)
        {
            int i1 = i + 1;
            int i2 = i + 2;
            int u = newTri[i1];
            newTri[i1] = newTri[i2];
            newTri[i2] = u;
        }
        mirrorMesh.vertices = newVert;
        mirrorMesh.triangles = newTri;

        // Optional channels are copied only when the source has them; otherwise the copy's channel
        // stays empty.
        if (orig.uv.Length > 0) mirrorMesh.uv = orig.uv;
        if (orig.uv2.Length > 0) mirrorMesh.uv2 = orig.uv2;
        if (orig.colors.Length > 0) mirrorMesh.colors = orig.colors;
        if (orig.boneWeights.Length > 0) mirrorMesh.boneWeights = orig.boneWeights;
        if (orig.bindposes.Length > 0) mirrorMesh.bindposes = orig.bindposes;
        return mirrorMesh;
    }

    /// <summary>
    /// Releases one user of the asset's mesh for this mirror flag. At zero or below the entry is
    /// removed and Resources.UnloadUnusedAssets asks Unity to free assets nothing references.
    /// Unknown keys are ignored.
    /// </summary>
    public static void Decrement(BytesLinkContainer blink)
    {
        LinkHash lh = new LinkHash(blink.link, blink.mirror);
        if (UnPackedMeshes == null)
            UnPackedMeshes = new Dictionary<LinkHash, MeshNum>();
        if (UnPackedMeshes.ContainsKey(lh))
        {
            UnPackedMeshes[lh].num--;
            if (UnPackedMeshes[lh].num <= 0)
            {
                UnPackedMeshes.Remove(lh);
                Resources.UnloadUnusedAssets();
            }
        }
    }

    /// <summary>
    /// Builds a mesh from the container's byte asset and assigns it to the container's object. Logs
    /// an error and assigns nothing when no asset is linked.
    /// </summary>
    public static void BytesConvertToMesh(BytesLinkContainer currObj)
    {
        Transform meshObject = currObj.transform;
        TextAsset link = currObj.link;
        if (link == null)
        {
            Debug.LogError("link is empty");
            return;
        }
        Mesh ReturnMesh = new Mesh();
        // Resets the shared cursor; every later read depends on starting at the first byte.
        bIndex = 0;
        int partIndex = 0, currIndex = 0;
        byte[] bytes = link.bytes;
        // Header byte: the low two bits give the part type (0 means no gradient data; 1 or 2 mean
        // gradient data whose per-part type takes 1 or 2 bits), bit 6 flags bone weights, bit 7
        // flags a following accuracy byte.
        byte header = bytes[bIndex++];
        int meshPartType = (header) & 3;
        bool containsBoneWeights = (header & 64) == 64;
        int accuracy;
        if ((header & 128) == 128)
        {
            accuracy = bytes[bIndex++];
        }
        else accuracy = 0;
        // Extra fraction bits per coordinate: quantized values are divided by mult, so accuracy 3
        // gives mult 8 and a stored 20 adds 2.5 to the part minimum.
        float mult = Mathf.Pow(2f, accuracy);
        int boneBind = 0;

        if (containsBoneWeights)
            boneBind = ReadBindPoses(bytes, ReturnMesh);
        // Bits per bone index are floor(log2(count-1))+1, at least 1. For example, 5 bind poses give
        // 3 bits, covering 0..4, and one bind pose gives 1 bit.
        int boneCountBits = (int)Mathf.Log(Mathf.Max(boneBind - 1, 1), 2) + 1;


        // Counts are signed 16-bit little-endian: bytes 0x10, 0x01 give 272.
        int localVertexCount = (short)((bytes[bIndex + 1] << 8) | (bytes[bIndex]));
        bIndex += 2;
        Vector3[] vert = new Vector3[localVertexCount];
        int localPartCount = (short)((bytes[bIndex + 1] << 8) | (bytes[bIndex]));
        bIndex += 2;


        // One gradient type per part, 1 or 2 bits each, padded to whole bytes: for 5 parts at 1
        // bit, (5 + 7) / 8 = 1 byte is read and 8 entries come back, of which the first 5 are
        // used.
        int[] gradTypes = (meshPartType == 1) ? UnpackBits(bytes, 1, (localPartCount + 7) / 8) :
            ((meshPartType == 2) ? UnpackBits(bytes, 2, (localPartCount * 2 + 7) / 8) : null);
        // Then a byte giving the bit width of each part's gradient index, followed by those
        // indices packed at that width.
        byte gradBits = (meshPartType == 1 || meshPartType == 2) ? bytes[bIndex++] : (byte)0;
        int[] gradIndices = (meshPartType == 1 || meshPartType == 2) ? UnpackBits(bytes, gradBits, (localPartCount * gradBits + 7) / 8) : null;
        // uv arrays exist only when gradient data exists; for type 0 they stay null.
        Vector2[] uvs = (meshPartType == 1 || meshPartType == 2) ? new Vector2[localVertexCount] : null;
        Vector2[] lv2 = (meshPartType == 1 || meshPartType == 2) ? new Vector2[localVertexCount] : null;
        BoneWeight[] boneWeights = !containsBoneWeights ? null : new BoneWeight[localVertexCount];

        int currV = 0;
        // Triangles of each part, indexed from the part's own first vertex.
        int[/*Part*/][] locT = new int[localPartCount][];
        int[] startIndexArr = new int[localPartCount];
        for (partIndex = 0; partIndex < localPartCount; partIndex++)
        {
            // Remembers where this part's vertices begin in vert; ReadMeshPart then advances currV
            // by the part's vertex count.
            startIndexArr[partIndex] = currV;
            if (meshPartType != 0)
                locT[partIndex] = ReadMeshPart(bytes, containsBoneWeights, accuracy, mult, boneCountBits,
                    vert, uvs, lv2, boneWeights, ref currV, gradTypes[partIndex], gradIndices[partIndex], meshPartType);
            else
                locT[partIndex] = ReadMeshPart(bytes, containsBoneWeights, accuracy, mult, boneCountBits,
                    vert, uvs, lv2, boneWeights, ref currV, 0, 0, meshPartType);
        }

        // Concatenates the parts' triangles, shifting each local index by its part's start: if
        // part 0 has 4 vertices, local index 2 of part 1 becomes 6.
        int totalLocT = 0;
        for (partIndex = 0; partIndex < localPartCount; partIndex++)
            totalLocT += locT[partIndex].Length;
        int[] triArr = new int[totalLocT];
        int partStart = 0;
        currIndex = 0;
        for (partIndex = 0; partIndex < localPartCount; partIndex++)
        {
            partStart = startIndexArr[partIndex];
            int max = locT[partIndex].Length;
            for (int j = 0; j < max; j++)
            {
                triArr[currIndex + j] = locT[partIndex][j] + partStart;
            }
            currIndex += locT[partIndex].Length;
        }
        // Vertices go in before triangles, since Unity checks triangle indices against the current
        // vertex count.
        ReturnMesh.vertices = vert;
        ReturnMesh.triangles = triArr;
        ReturnMesh.uv = uvs;
        ReturnMesh.uv2 = lv2;
        ReturnMesh.boneWeights = boneWeights;
        SetMesh(meshObject, ReturnMesh);
    }
    static int Summ(int[] arr)
    {
        int ret = 0;
        foreach (int i in arr) ret += i;
        return ret;
    }
    public static void debugIntArr(int[] arr)
    {
        string output = string.Empty;
        for (int i = 0; i < arr.Length; i++)
            output += string.Format(" {0}", arr[i]);
        Debug.Log(output);
    }
    /// <summary>
    /// Reads bone data for one part's vertices starting at currIndex: 2 bits per vertex storing
    /// influences minus one, then all bone indices at boneCountBits each, then weight bytes taken
    /// from bIndex as each vertex needs them.
    /// </summary>
    static void ReadBoneWeights(byte[] bytes, int boneCountBits, BoneWeight[] boneWeights, int currIndex, int localMeshVertexCount)
    {
        int[] influenceCount = UnpackBits(bytes, 2, (localMeshVertexCount * 2 + 7) / 8);

        int totalBoneCount = 0;
        int vertexIndex;
        for (vertexIndex = 0; vertexIndex < localMeshVertexCount; vertexIndex++)
            totalBoneCount += influenceCount[vertexIndex] + 1;

        int[] boneArr = UnpackBits(bytes, boneCountBits, (totalBoneCount * boneCountBits + 7) / 8);

        int mainCounter = 0;
        float v, v2, v3;
        float div255 = 1 / 255f;
        // Each stored weight is a byte over 255, and the last bone gets whatever remains of 1.
        // With two bones and a byte of 191, weight0 ≈ 0.749 and weight1 ≈ 0.251.
        for (int i = 0; i < localMeshVertexCount; i++)
        {
            int ic = influenceCount[i];
            boneWeights[currIndex + i].boneIndex0 = boneArr[mainCounter++];
            if (ic > 0)
            {
                boneWeights[currIndex + i].boneIndex1 = boneArr[mainCounter++];
                v = bytes[bIndex++] * div255;
                boneWeights[currIndex + i].weight0 = v;
                if (ic > 1)
                {
                    boneWeights[currIndex + i].boneIndex2 = boneArr[mainCounter++];
                    v2 = bytes[bIndex++] * div255;
                    boneWeights[currIndex + i].weight1 = v2;
                    if (ic > 2)
                    {
                        boneWeights[currIndex + i].boneIndex3 = boneArr[mainCounter++];
                        v3 = bytes[bIndex++] * div255;

                        boneWeights[currIndex + i].weight2 = v3;
                        boneWeights[currIndex + i].weight3 = 1f - v3 - v2 - v;
                    }
                    else
                    {
                        boneWeights[currIndex + i].weight2 = 1f - v2 - v;
                    }
                }
                else
                {
                    boneWeights[currIndex + i].weight1 = 1f - v;
                }
            }
            else
            {
                // A single influence takes the whole weight.
                boneWeights[currIndex + i].weight0 = 1f;
            }
        }
    }

    /// <summary>
    /// Reads a count byte and that many 24-byte bind poses, each six little-endian floats filling
    /// m00, m10, m01, m11, m03, m13 (a 2D linear part plus x and y translation) with m22 and m33
    /// set to 1 and other entries 0. Stores them on the mesh and returns the count.
    /// </summary>
    static int ReadBindPoses(byte[] b, Mesh m)
    {
        int bindCount = b[bIndex++];

        Matrix4x4[] bindPoses = new Matrix4x4[bindCount];
        // The cursor starts on the highest byte of the first float. C# evaluates operands left to
        // right, so each read takes bytes 3, 2, 1, 0 and leaves cursor on byte 0; adding 7 lands
        // on byte 3 of the next float.
        int cursor = bIndex + 3;

        for (int i = 0; i < bindCount; i++)
        {
            bindPoses[i].m00 = toFloat(b[cursor--] << 24 | b[cursor--] << 16 | b[cursor--] << 8 | b[cursor]);

            cursor += 7;
            bindPoses[i].m10 = toFloat(b[cursor--] << 24 | b[cursor--] << 16 | b[cursor--] << 8 | b[cursor]);

            cursor += 7;
            bindPoses[i].m01 = toFloat(b[cursor--] << 24 | b[cursor--] << 16 | b[cursor--] << 8 | b[cursor]);

            cursor += 7;
            bindPoses[i].m11 = toFloat(b[cursor--] << 24 | b[cursor--] << 16 | b[cursor--] << 8 | b[cursor]);

            cursor += 7;
            bindPoses[i].m03 = toFloat(b[cursor--] << 24 | b[cursor--] << 16 | b[cursor--] << 8 | b[cursor]);

            cursor += 7;
            bindPoses[i].m13 = toFloat(b[cursor--] << 24 | b[cursor--] << 16 | b[cursor--] << 8 | b[cursor]);

            cursor += 7;
            bindPoses[i].m22 = 1;
            bindPoses[i].m33 = 1;


        }
        // cursor moved on its own, so the shared position is advanced past all poses here.
        bIndex += 24 * bindCount;
        m.bindposes = bindPoses;
        return bindCount;
    }
    /// <summary>
    /// Reinterprets the int's bits as a float without numeric conversion; needs the project to
    /// allow unsafe code.
    /// </summary>
    public unsafe static float toFloat(int n)
    {
        return *(float*)&n;
    }
    /// <summary>
    /// Reads one part at bIndex: a depth byte, vertex count, gradient geometry when gradType is
    /// above 0, quantized x and y, optional bone weights, then triangles. Writes into the shared
    /// arrays from currIndex and advances it by the part's vertex count. Returns triangle indices
    /// local to the part.
    /// </summary>
    static int[] ReadMeshPart(byte[] baseStream, bool containsBoneWeights, int accuracy, float mult, int boneCountBits
        , Vector3[] vert, Vector2[] uv, Vector2[] uv2, BoneWeight[] boneWeights, ref int currIndex, int gradType, int gradIndex, int meshType)
    {
        // Depth byte mapped to a negative z in hundredths: 25 gives -0.25, so parts stack from 0
        // down to -2.55.
        float z = -baseStream[bIndex++] / 100f;
        int partVertexCount = (short)((baseStream[bIndex + 1] << 8) | (baseStream[bIndex]));
        bIndex += 2;
        int maxIndex = currIndex + partVertexCount;
        // Gradient geometry: origin vc, then for type 1 a direction vr, for type 2 two axes vr and
        // vu, all signed 16-bit.
        if (gradType > 0)
        {
            vc.x = (short)((baseStream[bIndex + 1] << 8) | (baseStream[bIndex]));
            bIndex += 2;
            vc.y = (short)((baseStream[bIndex + 1] << 8) | (baseStream[bIndex]));
            bIndex += 2;
            vr.x = (short)((baseStream[bIndex + 1] << 8) | (baseStream[bIndex]));
            bIndex += 2;
            if (gradType == 1)
            {
                vr.y = (short)((baseStream[bIndex + 1] << 8) | (baseStream[bIndex]));
                bIndex += 2;
                // Dividing by the squared length makes the dot product with vr run from 0 at vc to
                // 1 at the end of the stored vector: for vr = (4, 0), a vertex at vc + (2, 0) gets
                // u = 2 * 4 / 16 = 0.5.
                float rde = vr.x * vr.x + vr.y * vr.y;
                vr.x = vr.x / rde;
                vr.y = vr.y / rde;
            }
            else
            {
                vr.y = (short)((baseStream[bIndex + 1] << 8) | (baseStream[bIndex]));
                bIndex += 2;
                vu.x = (short)((baseStream[bIndex + 1] << 8) | (baseStream[bIndex]));
                bIndex += 2;
                vu.y = (short)((baseStream[bIndex + 1] << 8) | (baseStream[bIndex]));
                bIndex += 2;
                // Turns the two axes into the matrix that maps an offset from vc to uv
                // coordinates.
                inverce2x2();
            }
        }
        // Part minimum in signed 16-bit fixed point with three fraction bits: stored 20 gives 2.5.
        float lgMinX = (short)((baseStream[bIndex + 1] << 8) | (baseStream[bIndex])) / 8f;
        bIndex += 2;
        float lgMinY = (short)(baseStream[bIndex + 1] << 8 | baseStream[bIndex]) / 8f;
        bIndex += 2;
        // Bit width per coordinate includes the accuracy bits. Each axis is a separate packed run
        // of partVertexCount values rounded up to whole bytes, e.g. 5 values at 3 bits need (15 +
        // 7) / 8 = 2 bytes.
        int lgX = baseStream[bIndex++] + accuracy;
        int lgY = baseStream[bIndex++] + accuracy;
        int xlength = (partVertexCount * lgX + 7) / 8;
        int ylength = (partVertexCount * lgY + 7) / 8;
        UnpackToVertex(vert, z, currIndex, maxIndex, baseStream, lgX, lgY, xlength, ylength, lgMinX, lgMinY, mult);
        if (containsBoneWeights)
            ReadBoneWeights(baseStream, boneCountBits, boneWeights, currIndex, partVertexCount);

        // Only gradient meshes carry uv data. uv2.x holds gradType - 1 (-1 for none) and uv2.y the
        // part's gradient index; uv stays zero for parts without a gradient.
        if (meshType != 0)
        {
            grad.x = gradType - 1;
            grad.y = gradIndex;
            switch (gradType)
            {
                case 0:
                    for (int i = currIndex; i < maxIndex; i++)
                        uv2[i] = grad;
                    break;
                // Linear gradient: u is the scaled projection of the vertex offset on vr, and v is
                // left 0.
                case 1:
                    for (int i = currIndex; i < maxIndex; i++)
                    {
                        uv[i].x = (vert[i].x - vc.x) * vr.x + (vert[i].y - vc.y) * vr.y;
                        uv2[i] = grad;
                    }
                    break;
                // Two-axis gradient: the offset from vc is multiplied by the matrix from
                // inverce2x2 to give both u and v.
                case 2:
                    for (int i = currIndex; i < maxIndex; i++)
                    {
                        float x1 = vert[i].x - vc.x;
                        float y1 = vert[i].y - vc.y;
                        uv[i].x = x1 * vr.x + y1 * vu.x;
                        uv[i].y = x1 * vr.y + y1 * vu.y;
                        uv2[i] = grad;
                    }
                    break;
                default:
                    break;
            }
        }

        // Triangles follow the part's vertex data; the reader advances the shared cursor through
        // the ref argument.
        int[] triangles = TriSerializer.Read(baseStream, ref bIndex);
        // Hands the next part's first vertex index back to the caller.
        currIndex = currIndex + partVertexCount;
        return triangles;
    }

    /// <summary>
    /// Replaces vr and vu, read as the columns of a 2x2 matrix, with that matrix's inverse scaled
    /// by -1, dividing each entry by the determinant. A zero determinant yields infinite or NaN
    /// entries.
    /// </summary>
    public static void inverce2x2()
    {
        float divisor = (vr.x * vu.y - vr.y * vu.x);
        float swap = vr.x;
        vr.x = -vu.y / divisor;
        vu.y = -swap / divisor;
        vr.y = vr.y / divisor;
        vu.x = vu.x / divisor;
    }

    /// <summary>
    /// Even-odd ray test: counts how many edges of the polygon v[startIndex..maxIndex) a horizontal
    /// ray from the point crosses to its right, and an odd count means inside. j trails i, so the
    /// first edge joins the last vertex to the first.
    /// </summary>
    public static bool PointInsidePoly(Vector2 uv, ref Vector3[] v, int startIndex, int maxIndex)
    {
        bool isInside = false;
        for (int i = startIndex, j = maxIndex - 1; i < maxIndex; j = i++)
        {
            if (v[i].y > uv.y != v[j].y > uv.y &&
                 uv.x < (v[j].x - v[i].x) * (uv.y - v[i].y) / (v[j].y - v[i].y) + v[i].x)
            {
                isInside = !isInside;
            }
        }
        return isInside;
    }


    static bool initializedArr<T>(T[] arr)
    {
        return (arr != null) && arr.Length > 0;
    }
    /// <summary>
    /// Gives the object the mesh through its SkinnedMeshRenderer if present, else its MeshFilter,
    /// adding a MeshFilter when it has neither.
    /// </summary>
    public static void SetMesh(Transform t, Mesh m)
    {
        SkinnedMeshRenderer sk = t.GetComponent<SkinnedMeshRenderer>();
        if (sk != null) sk.sharedMesh = m;
        else
        {
            MeshFilter meshFilter = t.GetComponent<MeshFilter>();
            if (meshFilter != null) meshFilter.sharedMesh = m;
            else
            {
                MeshFilter f = t.gameObject.AddComponent<MeshFilter>();
                f.sharedMesh = m;
            }
        }
    }
    /// <summary>
    /// Reads the mesh back in the same order as SetMesh; returns null if the object has neither
    /// component.
    /// </summary>
    public static Mesh GetMesh(Transform t)
    {
        SkinnedMeshRenderer sk = t.GetComponent<SkinnedMeshRenderer>();
        if (sk != null) return sk.sharedMesh;
        else
        {
            MeshFilter meshFilter = t.GetComponent<MeshFilter>();
            if (meshFilter != null) return meshFilter.sharedMesh;
            else
                return null;
        }
    }




    /// <summary>
    /// Decodes x for all of the part's vertices, then y and z. Widths of 4 and 8 bits take
    /// byte-aligned shortcuts, others the general bit reader. x is read first because its bytes
    /// precede y's in the stream.
    /// </summary>
    static void UnpackToVertex(Vector3[] vert, float z, int currIndex, int maxIndex, byte[] bytes, int lgx, int lgy, int xL, int yL, float minx, float miny, float mult)
    {
        if (lgx == 4)
            UnpackToVertexX4(vert, currIndex, maxIndex, bytes, xL, minx, mult);

        else if (lgx == 8)
            UnpackToVertexX8(vert, currIndex, maxIndex, bytes, xL, minx, mult);
        else
            UnpackToVertexXN(vert, currIndex, maxIndex, bytes, lgx, xL, minx, mult);

        if (lgy == 4)
            UnpackToVertexY4(vert, currIndex, maxIndex, bytes, yL, miny, mult, z);

        else if (lgy == 8)
            UnpackToVertexY8(vert, currIndex, maxIndex, bytes, yL, miny, mult, z);
        else
            UnpackToVertexYN(vert, currIndex, maxIndex, bytes, lgy, yL, miny, mult, z);

    }
    /// <summary>
    /// General width: bytes are pushed into buffer above the bits already held, and values are
    /// taken from the low bits. With lgx = 3 the first byte yields two values and leaves 2 bits
    /// that join the next byte. Stopping at maxIndex ignores padding bits.
    /// </summary>
    static void UnpackToVertexXN(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int lgx, int xL, float minx, float mult)
    {
        int mask = (1 << lgx) - 1;

        int vertexIndex = currIndex;
        int buffer = 0;
        int index = 0;
        for (int x = bIndex; x < bIndex + xL; x++)
        {
            buffer |= bytes[x] << index;
            index += 8;
            while (index >= lgx && vertexIndex < maxIndex)
            {
                vert[vertexIndex++].x = minx + (buffer & mask) / mult;
                buffer >>= lgx;
                index -= lgx;
            }
        }
        bIndex += xL;
    }
    /// <summary>
    /// Two values per byte, low nibble first; when only one vertex remains the high nibble is
    /// padding. For 5 vertices xL is 3 and the third byte gives one value.
    /// </summary>
    static void UnpackToVertexX4(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int xL, float minx, float mult)
    {
        int vertexIndex = currIndex;
        int buffer = 0;
        for (int x = bIndex; x < bIndex + xL; x++)
        {
            buffer = bytes[x];
            if (vertexIndex < maxIndex - 1)
            {
                vert[vertexIndex++].x = minx + (buffer & 15) / mult;
                vert[vertexIndex++].x = minx + ((buffer & 240) >> 4) / mult;
            }
            else
                vert[vertexIndex++].x = minx + (buffer & 15) / mult;
        }
        bIndex += xL;
    }
    /// <summary>
    /// One value per byte; at this width xL equals the vertex count.
    /// </summary>
    static void UnpackToVertexX8(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int xL, float minx, float mult)
    {
        int vertexIndex = currIndex;
        for (int x = bIndex; x < bIndex + xL; x++)
        {
            vert[vertexIndex++].x = minx + bytes[x] / mult;
        }
        bIndex += xL;
    }


    /// <summary>
    /// Same bit reader as UnpackToVertexXN, for y, also setting each vertex's z to the part depth.
    /// </summary>
    static void UnpackToVertexYN(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int lgy, int yL, float miny, float mult, float z)
    {
        int mask = (1 << lgy) - 1;

        int vertexIndex = currIndex;
        int buffer = 0;
        int index = 0;
        for (int x = bIndex; x < bIndex + yL; x++)
        {
            buffer |= bytes[x] << index;
            index += 8;

            while (index >= lgy && vertexIndex < maxIndex)
            {
                vert[vertexIndex].z = z;
                vert[vertexIndex++].y = miny + (buffer & mask) / mult;
                buffer >>= lgy;
                index -= lgy;
            }
        }
        bIndex += yL;
    }
    /// <summary>
    /// Nibble version for y, also setting z.
    /// </summary>
    static void UnpackToVertexY4(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int yL, float miny, float mult, float z)
    {
        int vertexIndex = currIndex;
        int buffer = 0;
        for (int x = bIndex; x < bIndex + yL; x++)
        {
            buffer = bytes[x];
            if (vertexIndex < maxIndex - 1)
            {
                vert[vertexIndex].z = z;
                vert[vertexIndex++].y = miny + (buffer & 15) / mult;
                vert[vertexIndex].z = z;
                vert[vertexIndex++].y = miny + ((buffer & 240) >> 4) / mult;
            }
            else
            {
                vert[vertexIndex].z = z;
                vert[vertexIndex++].y = miny + (buffer & 15) / mult;
            }
        }
        bIndex += yL;
    }
    /// <summary>
    /// Byte version for y, also setting z.
    /// </summary>
    static void UnpackToVertexY8(Vector3[] vert, int currIndex, int maxIndex, byte[] bytes, int yL, float miny, float mult, float z)
    {
        int vertexIndex = currIndex;
        for (int x = bIndex; x < bIndex + yL; x++)
        {
            vert[vertexIndex].z = z;
            vert[vertexIndex++].y = miny + bytes[x] / mult;
        }
        bIndex += yL;
    }



    /// <summary>
    /// Reads length bytes at bIndex as values of n bits each, lowest bits first, and advances
    /// bIndex by length. The result holds every value the bytes can hold, and callers read only the
    /// count they need, ignoring trailing padding entries.
    /// </summary>
    public static int[] UnpackBits(byte[] packed, int n, int length)
    {
        if (n == 1)
            return UnpackBits1(packed, length);
        else if (n == 2)
            return UnpackBits2(packed, length);
        else if (n == 4)
            return UnpackBits4(packed, length);
        else if (n == 8)
            return UnpackBits8(packed, length);
        else
            return UnpackBitsN(packed, n, length);
    }
    /// <summary>
    /// Result size is length * 8 / n, rounded down: n = 3 over 3 bytes gives 8 values, and leftover
    /// bits that fit no whole value are dropped.
    /// </summary>
    public static int[] UnpackBitsN(byte[] packed, int n, int length)
    {
        int[] unpacked = new int[length * 8 / n];
        int mask = (1 << n) - 1;
        int a = 0;
        int b = 0, c = 0;
        for (int z = bIndex; z < bIndex + length; z++)
        {
            c |= packed[z] << b;
            b += 8;
            while (b >= n)
            {
                unpacked[a] = (c & mask);
                a++;
                c >>= n;
                b -= n;
            }
        }
        bIndex += length;
        return unpacked;
    }
    /// <summary>
    /// Eight 1-bit values per byte, lowest bit first.
    /// </summary>
    public static int[] UnpackBits1(byte[] packed, int length)
    {
        int[] unpacked = new int[length * 8];
        int a = 0;
        byte b = 0;
        for (int z = bIndex; z < bIndex + length; z++)
        {
            b = packed[z];
            unpacked[a++] = (b & 1);
            unpacked[a++] = (b & 2) >> 1;
            unpacked[a++] = (b & 4) >> 2;
            unpacked[a++] = (b & 8) >> 3;
            unpacked[a++] = (b & 16) >> 4;
            unpacked[a++] = (b & 32) >> 5;
            unpacked[a++] = (b & 64) >> 6;
            unpacked[a++] = (b & 128) >> 7;
        }
        bIndex += length;
        return unpacked;
    }
    /// <summary>
    /// Four 2-bit values per byte, lowest pair first: 0b11100100 gives 0, 1, 2, 3.
    /// </summary>
    public static int[] UnpackBits2(byte[] packed, int length)
    {
        int[] unpacked = new int[length * 4];
        int a = 0;
        byte b;
        for (int z = bIndex; z < bIndex + length; z++)
        {
            b = packed[z];
            unpacked[a++] = (b & 3);
            unpacked[a++] = (b & 12) >> 2;
            unpacked[a++] = (b & 48) >> 4;
            unpacked[a++] = (b & 192) >> 6;
        }
        bIndex += length;
        return unpacked;
    }
    /// <summary>
    /// Two 4-bit values per byte, low nibble first.
    /// </summary>
    public static int[] UnpackBits4(byte[] packed, int length)
    {
        int[] unpacked = new int[length * 2];
        int a = 0;
        byte b;
        for (int z = bIndex; z < bIndex + length; z++)
        {
            b = packed[z];
            unpacked[a++] = (b & 15);
            unpacked[a++] = (b & 240) >> 4;
        }
        bIndex += length;
        return unpacked;
    }
    /// <summary>
    /// Copies length bytes unchanged.
    /// </summary>
    public static int[] UnpackBits8(byte[] packed, int length)
    {
        int[] unpacked = new int[length];
        int a = 0;
        for (int z = bIndex; z < bIndex + length; z++)
            unpacked[a++] = packed[z];
        bIndex += length;
        return unpacked;
    }
}
