/*
 * Shared helpers for the whole game: random draws and spreads built on UnityEngine.Random,
 * half-width to full-width text and color markup, JSON save and load under the persistent data
 * path, opening and closing windows with scale tweens, and a banner height converted to canvas
 * units. The JSON helpers share one settings object whose resolver picks fields the way Unity's
 * serializer does. ShowWindow and HideWindow both tie their tweens to the Transform, so either one
 * can kill the other midway.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Game
{
    /// <summary>ゲーム全体で使う便利関数</summary>
    public static class MyCommon
    {
        /// <summary>ウィンドウの開閉時間</summary>
        private const float WindowTime = 0.2f;

        //---乱数
        /// <summary>min～max（maxを含む）の乱数</summary>
        public static int GetRange(int min, int max)
        {
            // Unity's int Random.Range excludes its upper bound, so max + 1 makes max reachable:
            // GetRange(0, 99) yields one of 100 values, 0 to 99.
            return UnityEngine.Random.Range(min, max + 1);
        }

        public static float GetRange(float min, float max)
        {
            // Unlike the int overload, max is passed as is, because Unity's float Random.Range
            // already includes both ends.
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>v ± v×rate のばらつきをつける</summary>
        public static int GetValue(int v, float rate)
        {
            // The float result is cast, which truncates toward zero: v = 10 and rate = 0.5 give
            // 5.0 to 15.0, so 5 to 15, with 15 only on an exact draw.
            return (int)GetValue((float)v, rate);
        }

        public static float GetValue(float v, float rate)
        {
            // Adds v times a draw in -rate..rate: v = 100 and rate = 0.1 give 90 to 110. A
            // negative v swaps which end is which but keeps the same spread.
            return v + v * GetRange(-rate, rate);
        }

        /// <summary>継続率：最低min回、そこからpercent％の確率で１回ずつのびる</summary>
        public static int GetValueKeizokuritu(int min, int percent)
        {
            int value = min;
            // Each pass draws 0..99 and goes on while the draw is below percent, so each extra
            // step has a percent in 100 chance: with min = 2 and percent = 50, the result is 2
            // half the time, 3 a quarter of the time, and so on. A percent of 0 or below always
            // gives min.
            while (GetRange(0, 99) < percent)
            {
                value++;
            }
            return value;
        }

        //---文字列
        /// <summary>半角英数記号を全角にする</summary>
        public static string ToZenkaku(this string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c == ' ')
                {
                    // The ASCII space lies outside the '!'..'~' range and has no counterpart at
                    // +0xFEE0, so it is mapped on its own to the ideographic space U+3000.
                    sb.Append('　');
                }
                else if ('!' <= c && c <= '~')
                {
                    // Unicode's full-width forms sit 0xFEE0 above printable ASCII: '!' U+0021
                    // becomes U+FF01 and 'A' U+0041 becomes U+FF21. Characters outside the range,
                    // full-width ones included, pass through unchanged.
                    sb.Append((char)(c + 0xFEE0));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>【】でかこんだ重要ワードを赤くする（ScriptEngineと同じ色）</summary>
        public static string GetGameText(string s)
        {
            // Each bracket is replaced on its own, so every 【 opens a color tag and every 】 closes
            // one; the tags are only as balanced as the brackets in the input.
            return s.Replace("【", "<color=#ff0000ff>").Replace("】", "</color>");
        }

        //---ファイル
        /// <summary>JSONファイルを読み込む（ファイルがなければnull）</summary>
        public static T Load<T>(string fileName) where T : class
        {
            string path = Path.Combine(Application.persistentDataPath, fileName);
            if (!File.Exists(path))
            {
                // A missing file gives null rather than an exception.
                return null;
            }
            // ObjectCreationHandling.Replace in JsonSettings makes lists and objects read from the
            // file replace those that a constructor or field initializer already made, instead of
            // being merged into them.
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), JsonSettings);
        }

        /// <summary>JSONファイルに書き込む</summary>
        public static void Save<T>(string fileName, T obj)
        {
            string path = Path.Combine(Application.persistentDataPath, fileName);
            // WriteAllText replaces any earlier file of the same name.
            File.WriteAllText(path, JsonConvert.SerializeObject(obj, JsonSettings));
        }

        /// <summary>Unityがシリアライズするフィールド（publicと[SerializeField]）だけを読み書きする</summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new FieldContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        /// <summary>
        /// Tells Json.NET which members to use: only fields, never properties, chosen by the same
        /// rule Unity's serializer uses.
        /// </summary>
        private class FieldContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                // DeclaredOnly together with the walk up BaseType is needed because GetFields on a
                // derived type does not return the private fields of its base classes. The walk
                // stops at object.
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Keeps public fields and those marked [SerializeField], minus any marked
                        // [NonSerialized], the same rule Unity applies.
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            members.Add(f);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Without this, Json.NET would treat private [SerializeField] fields as neither
                // readable nor writable and would leave them out of the JSON.
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        //---ウィンドウ
        /// <summary>ウィンドウを開く（拡大して表示）</summary>
        public static Tween ShowWindow(Transform t)
        {
            // HideWindow's sequence has this Transform as its target, so this kill also cancels
            // that sequence's closing callback, and the reopened window is not switched off
            // afterwards.
            t.DOKill(); // 閉じている途中なら閉じずに開きなおす
            t.gameObject.SetActive(true);
            // Starting from zero every time means a window reopened while it was closing still
            // grows from nothing over the full WindowTime.
            t.localScale = Vector3.zero;
            return t.DOScale(Vector3.one, WindowTime);
        }

        /// <summary>ウィンドウを閉じる（縮小してから非表示）</summary>
        public static Tween HideWindow(Transform t)
        {
            // SetTarget(t) ties the sequence to the Transform so that a later ShowWindow's DOKill
            // can find it. The callback restores scale one after hiding, so the inactive object is
            // left at full size.
            return DOTween.Sequence().SetTarget(t)
                .Append(t.DOScale(Vector3.zero, WindowTime))
                .AppendCallback(() =>
                {
                    t.gameObject.SetActive(false);
                    t.localScale = Vector3.one;
                });
        }

        //---広告
        /// <summary>スマートバナーの高さ（幅で合わせたキャンバスの単位）。バナーの高さと区切りは dp（160 dpi での px）</summary>
        public static float GetSmartBannerHeight(float referenceWidth)
        {
            // Screen.dpi divided by 160 gives pixels per dp, so dividing a pixel size by it turns
            // that size into dp.
            float density = Screen.dpi / 160;
            float banner;
            // The screen height in dp picks the banner height: up to 400 dp gives 32, up to 720
            // gives 50, and anything above gives 90.
            if (Screen.height / density <= 400)
            {
                banner = 32;
            }
            else if (Screen.height / density <= 720)
            {
                banner = 50;
            }
            else
            {
                banner = 90;
            }
            // The dp height is turned back into pixels, then into canvas units by the ratio of the
            // reference width to the screen width. Example: dpi 320 (density 2), height 1280 px
            // (640 dp, banner 50), width 720 px and referenceWidth 1080 give 50 × 2 × 1080 / 720 =
            // 150.
            return banner * density * referenceWidth / Screen.width;
        }
    }
}
