/*
 * Static helpers for a Unity game: string joining, angle and direction conversions with ushort and
 * byte packing, screen-space and camera helpers, random shuffles, Bresenham grid lines, text and
 * time formatting, and a base-32 encoder. serializeToBytes and deserializeFromBytes form a pair:
 * Vector3, Quaternion and Color values (and arrays of them) are swapped for the serializable
 * MyVector3, MyQuaternion and MyColor mirrors before BinaryFormatter writes them, and swapped back
 * after reading. Reading goes through MyDataBinder, which refuses types from other assemblies
 * unless they are primitives or strings. encrypt and decrypt are a DES pair that both build their
 * transform from the shared strKey and strIV strings on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

//**********const table*************************
//歸零用const table
public class MyUtility
{
    /// <summary>
    /// Two full-width space characters that toStoryFromat puts at the start of the text and after
    /// every newline.
    /// </summary>
    private const string tab = "　　";

    /// <summary>
    /// strKey and strIV are UTF-8 encoded on each encrypt or decrypt call and used as the DES key
    /// and IV, so each must encode to exactly 8 bytes, and decrypt must see the same values encrypt
    /// used.
    /// </summary>
    public static string strKey = "KEYHOLDR";
    public static string strIV = "IVHOLDER";
    /// <summary>
    /// 轉整數position
    /// </summary>
    public static readonly int[,] grid_4 = new int[,] { { 0, 0 }, { 1, 0 }, { 0, 1 }, { 1, 1 } };
    /// <summary>
    /// 轉整數position
    /// </summary>
    public static readonly int[,] near_8 = new int[,] { { 0, 1 }, { -1, 1 }, { -1, 0 }, { -1, -1 }, { 0, -1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };
    /// <summary>
    /// 轉整數position(世界座標ang)
    /// </summary>
    public static readonly float[,] circle_8 = new float[,] { { 0 * 1, 1 }, { -0.7f, 0.7f }, { -1, 0 }, { -0.7f, -0.7f }, { 0, -1 }, { 0.7f, -0.7f }, { 1, 0 }, { 0.7f, 0.7f } };
    /// <summary>
    /// 轉整數position
    /// </summary>
    public static readonly int[,] near_24 = new int[,] { { 0, 1 }, { -1, 1 }, { -1, 0 }, { -1, -1 }, { 0, -1 }, { 1, -1 }, { 1, 0 }, { 1, 1 }, { 0, 2 }, { -1, 2 }, { -2, 2 }, { -2, 1 }, { -2, 0 }, { -2, -1 }, { -2, -2 }, { -1, -2 }, { 0, -2 }, { 1, -2 }, { 2, -2 }, { 2, -1 }, { 2, 0 }, { 2, 1 }, { 2, 2 }, { 1, 2 }, };
    /// <summary>
    /// 轉整數position
    /// </summary>
    public static readonly int[,] near_4 = new int[,] { { 0, 1 }, { -1, 0 }, { 0, -1 }, { 1, 0 } };

    //**********converter 省略手動連接*****************    
    public static string joinStr<T>(T[] arr, System.Func<T, string> act = null, string separate = ", ")
    {
        // A null array and an empty array both give an empty string, so a caller can't tell them
        // apart.
        if (arr == null)
        {
            return string.Empty;
        }
        if (arr.Length == 0)
        {
            return string.Empty;
        }
        string str = string.Empty;
        // Each element is rendered with act, or with ToString when act is null, and the separator
        // goes only between elements: {1,2,3} gives "1, 2, 3". With act null, a null element
        // throws here.
        for (int i = 0; i < arr.Length; i++)
        {
            if(act==null)
            {
                str += arr[i].ToString();
            }else
            {
                str += act(arr[i]);
            }
            if (i < arr.Length - 1)
            {
                str += separate;
            }
        }
        return str;
    }
    /// <summary>
    /// Same behaviour as the array overload, over a List.
    /// </summary>
    public static string joinStr<T>(List<T> arr, System.Func<T, string> act = null, string separate = ", ")
    {
        if (arr == null)
        {
            return string.Empty;
        }
        if (arr.Count == 0)
        {
            return string.Empty;
        }
        string str = string.Empty;
        for (int i = 0; i < arr.Count; i++)
        {
            if (act == null)
            {
                str += arr[i].ToString();
            }
            else
            {
                str += act(arr[i]);
            }
            if (i < arr.Count - 1)
            {
                str += separate;
            }
        }
        return str;
    }
    /// <summary>
    /// 轉換(0,1)為右負左正角度
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static float v2ToAngle(Vector2 v)
    {
        // Vector2.Angle is unsigned (0 to 180 from up), so vectors pointing right are mapped to
        // 360 minus that angle. This gives a counterclockwise angle: (-1,0) becomes 90 and (1,0)
        // becomes 270.
        float angle = Vector2.Angle(Vector2.up, v);
        if (v.x > 0)
        {
            angle = 360 - angle;
        }
        return angle;
    }
    /// <summary>
    /// 轉換右負左正角度為(0,1)
    /// </summary>
    /// <param name="angle"></param>
    /// <returns></returns>
    public static Vector2 angleToV2(float angle)
    {
        // Rotating up about z by the angle undoes v2ToAngle: 90 gives (-1,0).
        return (Quaternion.Euler(0, 0, angle) * Vector2.up);
    }

    /// <summary>
    /// 轉換(0,1)為ushort角度(0~65535)
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static ushort v2ToAngleS(Vector2 v)
    {
        // The cast truncates. For (-1,0), 90/360*65535 = 16383.75, which is stored as 16383, so
        // each step is about 0.0055 degrees.
        return (ushort)(v2ToAngle(v) / 360f * ushort.MaxValue);
    }

    /// <summary>
    /// 轉換ushort角度(0~65535)為(0,1)
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static Vector2 angleToV2S(ushort angle)
    {
        // Inverse of v2ToAngleS, giving back the truncated angle: 16383 turns into about 89.995
        // degrees.
        return (MyUtility.angleToV2((angle / (float)ushort.MaxValue) * 360));
    }
    /// <summary>
    /// 轉換(0,1)為byte角度(0~255)
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static byte v2ToAngleB(Vector2 v)
    {
        // Coarser packing, about 1.41 degrees per step: 90 degrees becomes 63.75, stored as 63.
        return (byte)(v2ToAngle(v) / 360f * byte.MaxValue);
    }

    /// <summary>
    /// 轉換byte角度(0~255)為(0,1)
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static Vector2 angleToV2B(byte angle)
    {
        // 63 comes back as about 88.94 degrees, so a round trip can lose almost one step.
        return (MyUtility.angleToV2((angle / (float)byte.MaxValue) * 360));
    }

    //*******************************************GET輔助函數************************************

    /// <summary>
    /// 傳回一隨機(-scale,scale)的2d向量
    /// </summary>
    /// <returns></returns>
    public static Vector2 getRandomVector2(float scale=1,bool onEdge=false)
    {
        // Each component is drawn from [-1,1] and the result is normalized. With onEdge the length
        // is exactly scale; otherwise a float length is drawn in [0,scale].
        Vector2 v = new Vector2();
        v.x = Random.Range(-1f, 1f);
        v.y = Random.Range(-1f, 1f);
        if (onEdge)
        {
            return v.normalized * scale;
        }
        else
        {
            return v.normalized * Random.Range(0, scale);
        }
    }
    //************************GUI*************************
    /// <summary>
    /// 傳回世界座標的筆螢幕座標
    /// </summary>
    /// <param name="worldPos"></param>
    /// <returns></returns>
    public static Vector3 getScreenPoint(Vector3 worldPos)
    {
        // WorldToScreenPoint puts the origin at the bottom left. Negating y and adding
        // Screen.height moves the origin to the top left, so y=100 on a 1080-high screen becomes
        // 980. z keeps the depth, and Camera.main must exist.
        Vector3 pos = Camera.main.WorldToScreenPoint(worldPos);
        pos.y = -pos.y;
        pos.y += Screen.height;
        return pos;
    }
    public static Vector3 getScreenPoint(GameObject obj)
    {
        return getScreenPoint(obj.transform.position);
    }
    //***************************************serialize*********************

    public static byte[] serializeToBytes(object data)
    {
        // null becomes an empty array, which deserializeFromBytes turns back into null.
        if (data == null)
        {
            return new byte[0];
        }
        // MyDataBinder accepts only this assembly's types, primitives and strings, so the
        // UnityEngine structs must travel as the My mirrors. Any other type is written as it is
        // and may then be refused on read.
        if (data is Vector3)
        {
            data = new MyVector3((Vector3)data);
        }
        else if (data is Quaternion)
        {
            data = new MyQuaternion((Quaternion)data);
        }
        else if (data is Color)
        {
            data = new MyColor((Color)data);
        }
        else if (data is Vector3[])
        {
            Vector3[] arr = (Vector3[])data;
            MyVector3[] myArr = new MyVector3[arr.Length];
            for (int i = 0; i < myArr.Length; i++)
            {
                myArr[i] = new MyVector3(arr[i]);
            }
            data = myArr;
        }
        else if (data is Quaternion[])
        {
            Quaternion[] arr = (Quaternion[])data;
            MyQuaternion[] myArr = new MyQuaternion[arr.Length];
            for (int i = 0; i < myArr.Length; i++)
            {
                myArr[i] = new MyQuaternion(arr[i]);
            }
            data = myArr;
        }
        else if (data is Color[])
        {
            Color[] arr = (Color[])data;
            MyColor[] myArr = new MyColor[arr.Length];
            for (int i = 0; i < myArr.Length; i++)
            {
                myArr[i] = new MyColor(arr[i]);
            }
            data = myArr;
        }
        // ToArray returns the whole serialized graph regardless of the stream position.
        MemoryStream ms = new MemoryStream();
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(ms, data);
        return ms.ToArray();
    }

    //Data to bytes--------end
    //bytes to data--------start
    public static object deserializeFromBytes(byte[] binData)
    {
        // Null and empty input both give null, matching what serializeToBytes writes for null.
        if (binData == null)
        {
            return null;
        }
        if (binData.Length == 0)
        {
            return null;
        }
        BinaryFormatter bf = new BinaryFormatter();
        // The binder must be set before Deserialize so that every type named in the stream is
        // checked.
        bf.Binder = new MyDataBinder();
        MemoryStream ms = new MemoryStream(binData);
        object data = null;
        // Any failure, including a type refused by MyDataBinder, leaves data null. The caller then
        // gets null, and the log line only records the input length.
        try {
            data = bf.Deserialize(ms);
        }
        catch(System.Exception)
        {
        }
        if(data==null)
        {
            Debug.Log("null:" + binData.Length);
        }
        // Undoes the wrapping done in serializeToBytes, so a serialized Vector3 comes back as a
        // boxed Vector3 rather than a MyVector3.
        if (data is MyVector3)
        {
            data = ((MyVector3)data).to();
        }
        else if (data is MyQuaternion)
        {
            data = ((MyQuaternion)data).to();
        }
        else if (data is MyColor)
        {
            data = ((MyColor)data).to();
        }
        else if (data is MyVector3[])
        {
            MyVector3[] arr = (MyVector3[])data;
            Vector3[] makeArr = new Vector3[arr.Length];
            for (int i = 0; i < makeArr.Length; i++)
            {
                makeArr[i] = arr[i].to();
            }
            data = makeArr;
        }
        else if (data is MyQuaternion[])
        {
            MyQuaternion[] arr = (MyQuaternion[])data;
            Quaternion[] makeArr = new Quaternion[arr.Length];
            for (int i = 0; i < makeArr.Length; i++)
            {
                makeArr[i] = arr[i].to();
            }
            data = makeArr;
        }
        else if (data is MyColor[])
        {
            MyColor[] arr = (MyColor[])data;
            Color[] makeArr = new Color[arr.Length];
            for (int i = 0; i < makeArr.Length; i++)
            {
                makeArr[i] = arr[i].to();
            }
            data = makeArr;
        }
        return data;
    }
    /// <summary>
    /// 傳入team，讓其52度，但會沿著直線走，斜視的視角
    /// </summary>
    /// <param name="point"></param>
    /// <param name="height"></param>
    public static void moveTowardCamera(ref Vector3 point, float height)
    {
        // The angle is measured between the mouse ray and straight down. forward =
        // tan(angle)*height, so moveDis equals height/cos(angle), the slant length along the ray
        // for a drop of that height. With height 2 at 52 degrees this gives about 3.25. The point
        // then moves toward the camera position, and MoveTowards never overshoots it.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        float angle = Vector3.Angle(ray.direction, Vector3.down);
        float up = height;
        float forward = Mathf.Tan(Mathf.Deg2Rad * angle) * up;
        float moveDis = new Vector2(up, forward).magnitude;
        point = Vector3.MoveTowards(point, Camera.main.transform.position, moveDis);
    }
    //* a special find for easy use
    //could be null

    public static T findComponent<T>(string objName) where T : Component
    {
        // GameObject.Find sees only active objects. The result is null when no such object exists
        // or when it lacks a T component.
        GameObject battlefieldObj = GameObject.Find(objName);
        if (battlefieldObj)
        {
            T dis = battlefieldObj.GetComponent<T>();
            return dis;
        }
        return null;
    }
     
    /// <summary>
    /// The int overload excludes max, so shuffle's indices stay in [0,Length). The float overload
    /// includes max.
    /// </summary>
    public static int random(int min,int max)
    {
        return Random.Range(min, max);
    }
    public static float random(float min, float max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// 若找列舉成功,則value為列舉,字串為傳入數值,或表中的數值
    /// 若找不到列舉,則會幫你改回來
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="str"></param>
    /// <param name="value"></param>
    public static void fitEnum<T>(ref string str, ref T value) where T:struct,System.IConvertible
    {
        // An empty str is filled from the current value; GetName gives null if value is not a
        // named member. Otherwise a successful parse moves the parsed member into value and leaves
        // str as given. For enum {A,B} with value A, "B" sets value to B.
        if (string.IsNullOrEmpty(str))
        {
            str = System.Enum.GetName(typeof(T),value);
        }
        else {
            try
            {
                T result = (T)System.Enum.Parse(typeof(T), str);
                if (!result.Equals(value))
                {
                    value = result;
                }
            }catch(System.ArgumentException)
            {
                // A name that doesn't parse is replaced by the current value's name, so "C"
                // becomes "A" in the example above, and a warning is logged.
                string origin = str;
                str = value.ToString();
                Debug.LogWarning(string.Format("找不到列舉{0}，將以{1}取代", origin, str));
            }
        }
    }
    /// <summary>
    /// 改變裡面array的順序
    /// </summary>
    /// <param name="arr"></param>
    public static void shuffle( System.Array arr)
    {
        if (arr == null)
        {
            return;
        }
        if(arr.Length<=1)
        {
            return;
        }
        // Each index i is swapped with a random index r in [0,Length); r may equal i. Every
        // element stays in the array. GetValue(int) needs a one-dimensional array.
        for (int i = 0; i < arr.Length; i++)
        {
            int r = random(0, arr.Length);
            object tmp = arr.GetValue(i);
            arr.SetValue(arr.GetValue(r), i);
            arr.SetValue(tmp, r);
        }
    }

    /// <summary>
    /// Same swap pass as the Array overload, over a List.
    /// </summary>
    public static void shuffle<T>(List<T> list)
    {
        if (list == null)
        {
            return;
        }
        if (list.Count <= 1)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            int r = random(0, list.Count);
            T temp = list[i];
            list[i] = list[r];
            list[r] = temp;
        }
    }
    public static Rect getSpriteUV(Sprite sp)
    {
        // The sprite's pixel rect divided by the texture size gives normalized UVs. A 64x64 sprite
        // at (128,0) in a 512x256 texture gives x=0.25, y=0, width=0.125 and height=0.25.
        return new Rect
        {
            x = sp.rect.x / sp.texture.width,
            y = sp.rect.y / sp.texture.height,
            width = sp.rect.width / sp.texture.width,
            height = sp.rect.height / sp.texture.height,
        };
    }
    /// <summary>
    /// 給我世界座標v0 v1兩點, 回傳整數格子堆 ,v0 v1兩點座標會在整數格點 Bresenham方法學的output
    /// </summary>
    public static Vector2[] findLine(Vector2 v0, Vector2 v1)
    {
        // Mathf.RoundToInt sends halves to the even integer, so 2.5 becomes 2 and 3.5 becomes 4.
        int x0 = Mathf.RoundToInt(v0.x);
        int y0 = Mathf.RoundToInt(v0.y);
        int x1 = Mathf.RoundToInt(v1.x);
        int y1 = Mathf.RoundToInt(v1.y);
        return findLine(x0, y0, x1, y1);
    }
    public static Vector2[] findLine(int x0, int y0, int x1, int y1)
    {
        int dx = Mathf.Abs(x1 - x0);
        int dy = Mathf.Abs(y1 - y0);
        // The endpoints are included, and the longer axis sets the count: (0,0) to (3,1) gives 4
        // cells.
        int totalTimes = Mathf.Max(dx, dy) + 1;
        Vector2[] line = new Vector2[totalTimes];

        //Bresenham方法學 與步伐計數
        int dirX = x0 < x1 ? 1 : -1;
        int dirY = y0 < y1 ? 1 : -1;
        // error tracks the drift from the ideal line. Each iteration steps x, y or both by one
        // unit, so consecutive cells are 8-connected. Trace for (0,0) to (3,1): error starts at 2,
        // and the cells are (0,0), (1,0), (2,1), (3,1).
        int error = dx - dy;

        {
            // The fixed count ends the loop on the endpoint; the step taken after the last cell is
            // never stored.
            for (int i = 0; i < totalTimes; i++)
            {
                line[i] = new Vector2(x0, y0);
                // a = error的2倍
                int a = error * 2;
                if(a>(-dy))
                {
                    error -= dy;
                    x0 += dirX;
                }
                if(a<dx)
                {
                    error += dx;
                    y0 += dirY;
                }
            }
        }
        return line;
    }
    //encrypte
    //des 加密  不能改名!
    static ICryptoTransform enct;
    static ICryptoTransform dect;
    /// <summary>
    /// ms defaults to a new stream. A caller's stream gets the ciphertext written at its current
    /// position, and ToArray returns its whole contents, including any earlier bytes. offset skips
    /// leading input bytes. With DES defaults (CBC, PKCS7) the output is padded to the next
    /// multiple of 8: 10 bytes give 16, and 16 give 24.
    /// </summary>
    public static byte[] encrypt(byte[] bytes, MemoryStream ms=null, int offset=0)
    {
        if(ms==null)
        {
            ms = new MemoryStream();
        }
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();

        enct = des.CreateEncryptor(System.Text.Encoding.UTF8.GetBytes(strKey), System.Text.Encoding.UTF8.GetBytes(strIV));
        CryptoStream ict = new CryptoStream(ms, enct, CryptoStreamMode.Write);
        ict.Write(bytes, offset, (bytes.Length - offset));
        // FlushFinalBlock writes the padded last block and must run before ToArray.
        ict.FlushFinalBlock();
        return ms.ToArray();
    }
    //des解密
    public static byte[] decrypt(byte[] bytes, MemoryStream ms=null, int offset = 0)
    {
        if (ms == null)
        {
            ms = new MemoryStream();
        }

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        dect = des.CreateDecryptor(System.Text.Encoding.UTF8.GetBytes(strKey), System.Text.Encoding.UTF8.GetBytes(strIV));
        CryptoStream ict = new CryptoStream(ms, dect, CryptoStreamMode.Write);
        ict.Write(bytes, offset, bytes.Length - offset);
        ict.FlushFinalBlock();
        return ms.ToArray();
    }
    /// <summary>
    /// v is a struct copy, so the caller's vector is unchanged. Mathf.Round sends halves to even.
    /// </summary>
    public static Vector2 round(Vector2 v)
    {
        v.x = Mathf.Round(v.x);
        v.y = Mathf.Round(v.y);
        return v;
    }
    /// <summary>
    /// null and empty strings are returned unchanged. "a\nb" becomes tab+"a\n"+tab+"b", and "\r\n"
    /// line breaks work the same way because each contains "\n".
    /// </summary>
    public static string toStoryFromat(string str)
    {
        if(string.IsNullOrEmpty(str))
        {
            return str;
        }
        str = tab+str;
        str = str.Replace("\n", "\n" + tab);
        return str;
    }
    /// <summary>
    /// 把float(second)變成min:sec:虛秒
    /// </summary>
    /// <param name="time"></param>
    /// <param name="min"></param>
    /// <param name="sec"></param>
    /// <param name="milisec"></param>
    public static void getMinSec(float time, out int min, out int sec,out int milisec)
    {
        // For 65.25 seconds: timec=65, min=1, sec=5, and milisec = 6525 % 100 = 25, so milisec
        // holds hundredths of a second.
        int timec = Mathf.FloorToInt(time);
        min = Mathf.FloorToInt(timec/60f);
        sec = timec % 60;
        milisec = Mathf.FloorToInt(time * 100)%100;
    }
    /// <summary>
    /// 轉成32進位
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public static string ConvertTo32(int i)
    { 
        // Digits 0 to 9 stay numeric, and residues 10 to 31 become 'a' to 'v' because 10+87 is
        // 'a'. Digits are collected least significant first and then reversed: 1000 gives residue
        // 8, then 31, so "8v" reverses to "v8". An input of 0 gives "0".
        string s = string.Empty;
        int iResidue = 0;
        while (i >= 32)
        {
            iResidue = i % 32;
            if (iResidue < 10)
                s += iResidue.ToString();
            else
                s += System.Convert.ToChar(iResidue + 87);
            i /= 32;
        }
        if (i < 10)
            s += i.ToString();
        else
            s += System.Convert.ToChar(i + 87);

        char[] c = s.ToCharArray();
        System.Array.Reverse(c);
        return System.Convert.ToString(new string(c)).ToLower();
    }
    public static int ConvertFrom32(string s)
    {
        return 0;
    }
    /// <summary>
    /// Returns true at the first UTF-16 code unit in U+4E00 to U+9FFF, the CJK Unified Ideographs
    /// block. null and empty strings give false.
    /// </summary>
    public static bool hasChineseString(string strInputString)
    {
        bool thereis = false;
        if(string.IsNullOrEmpty(strInputString))
        {
            return thereis;
        }
        #region 判断是否含有中文
        int code_start = System.Convert.ToInt32("4e00", 16);   //判断中文的范围start
        int code_end = System.Convert.ToInt32("9fff", 16);     //end
        if (strInputString != string.Empty)
        {
            for (int i = 0; i < strInputString.Length; i++)
            {
                int code = strInputString[i];
                if (code >= code_start && code <= code_end)
                {
                    thereis = true;
                    break;
                }
            }
        }
        #endregion
        return thereis;
    }

}
//******************//
//*******************************************轉換用class***********************************
//unity 物件網路化會丟失,MyClass可以再轉換?
//item projectile skill 不須轉換 因爲是elementtdata
[System.Serializable]
public class MyVector3
{
    /// <summary>
    /// Public fields on a [Serializable] class are what BinaryFormatter writes. The class and field
    /// names go into the bytes, so renaming them changes how stored data is matched.
    /// </summary>
    public float x, y, z;
    public MyVector3(){ }
    public MyVector3(Vector3 v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }
    public Vector3 to()
    {
        return new Vector3(x, y, z);
    }
}
[System.Serializable]
//unity 物件網路化會丟失,MyClass可以再轉換?
public class MyQuaternion
{
    /// <summary>
    /// Serializable mirror of Quaternion, with the same round trip as MyVector3: x, y, z and w are
    /// copied in and back out.
    /// </summary>
    public float x,y, z, w;
    public MyQuaternion() { }
    public MyQuaternion(Quaternion v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
        w = v.w;
    }
    public Quaternion to()
    {
        return new Quaternion(x, y, z, w);
    }
}
[System.Serializable]
//unity 顏色
public class MyColor
{
    /// <summary>
    /// Serializable mirror of Color, with r, g, b and a copied in the constructor and back in to().
    /// </summary>
    public float r, g, b, a;
    public MyColor() { }
    public MyColor(Color c)
    {
        r = c.r;
        g = c.g;
        b = c.b;
        a = c.a;
    }
    public Color to()
    {
        return new Color(r, g, b, a);
    }
}
//只還原遊戲自己的class與基本值(與其陣列),其他型別不建立
public class MyDataBinder : System.Runtime.Serialization.SerializationBinder
{
    /// <summary>
    /// Type names that can't be resolved fail the null check. Array ranks are stripped, so
    /// MyVector3[] and int[][] are judged by their element type. The element must come from the
    /// same assembly as MyUtility, be a primitive, or be string; UnityEngine.Vector3 or decimal
    /// therefore throw, which deserializeFromBytes turns into a null result.
    /// </summary>
    public override System.Type BindToType(string assemblyName, string typeName)
    {
        System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
        System.Type element = type;
        while (element != null && element.IsArray)
        {
            element = element.GetElementType();
        }
        if (element == null || (element.Assembly != typeof(MyUtility).Assembly && !element.IsPrimitive && element != typeof(string)))
        {
            throw new System.Runtime.Serialization.SerializationException("type not allowed: " + typeName);
        }
        return type;
    }
}
