using System;
using Client.Setting;

namespace Configuration
{
    /// <summary>
    /// オプション機能を操作するクラス
    /// </summary>
    public class FeatureUtil
    {
       
        /// <summary>
        /// 機能種別を受取りその名前を返却
        /// </summary>
        /// <param name="type">機能種別の文字列</param>
        /// <returns>機能の名前</returns>
        public static String GetName(String type)
        {
            string ret = "";
            if (type == null || type.Equals(""))
            {
                return ret;
            }
            EnumFeature t = (EnumFeature)Enum.Parse(Type.GetType("Configuration.EnumFeature"), type);
            
            switch (t)
            {
                case EnumFeature.TMS:
                    ret = "VVAULT TMS";
                    break;
                case EnumFeature.SERVER:
                    ret = "SERVER";
                    break;
                case EnumFeature.CONSOLE:
                    ret = "CONSOLE";
                    break;
                case EnumFeature.CLIENT:
                    ret = "CLIENT";
                    break;
            }
            return ret;
        }


    }
}
