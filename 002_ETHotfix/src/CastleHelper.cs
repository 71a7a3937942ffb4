/*
 * Reads castle layout and shape data from config tables. Node lookups all go through
 * GetCastleConfig, which builds the table id from the scene model number and the slot. Each node
 * getter returns a fixed fallback when no row matches. Shape and artisan bonuses are accumulated
 * into a dictionary supplied by the caller. GetChildPos places child turrets on a grid three
 * columns wide, with spacing taken from node slot 301.
 */
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    [HideInHierarchy]
    public class CastleHelper: ETModel.SingleComponent<CastleHelper>
    {
        /// <summary>
        /// Creates the dictionary when none is given, so callers can accumulate bonuses over
        /// several calls. The shape's star and the exchange value are passed to GetAttrs.
        /// </summary>
        public Dictionary<string, Fix64> GetShapeAttrs(int reform, ShapeEns shapeEns, Fix64 exchange, Dictionary<string, Fix64> attrs = null)
        {
            if (attrs == null)
            {
                attrs = new Dictionary<string, Fix64>();
            }

            ShapesConfig shapesConfig = ShapesConfigCategory.Instance.Get(reform);

            shapesConfig.GetAttrs(attrs, shapeEns.Star, exchange);

            return attrs;
        }

        /// <summary>
        /// 获取工匠属性加成
        /// </summary>
        public void FillArtisanAttr(int level, Dictionary<string, Fix64> attrs)
        {
            // An unknown level leaves attrs unchanged.
            ShapeFactoryConfig config = ShapeFactoryConfigCategory.Instance.Get(level);
            if (config == null)
            {
                return;
            }

            attrs.AddValue("HeroHp", config.Hp);
            attrs.AddValue("HeroAtk", config.Atk);
            attrs.AddValue("HeroDef", config.Def);
            attrs.AddValue("HeroRes", config.Res);

            // The percentage bonus is added to the attack, defend and HP percent entries only when
            // it is positive.
            if (config.AttrPercent > Fix64.zero)
            {
                attrs.AddValue("G_AtkPercent", config.AttrPercent);
                attrs.AddValue("G_DefendPercent", config.AttrPercent);
                attrs.AddValue("G_HpPercent", config.AttrPercent);
            }
        }

        public CastleNodeConfig GetCastleConfig(string model, int slot)
        {
            int id = slot;
            // A model that does not parse leaves sceneModel at 0, so the id falls back to the bare
            // slot. Example: model "12" with slot 301 gives 12301.
            int.TryParse(model, out int sceneModel);
            id = sceneModel * 1000 + slot;

            CastleNodeConfig config = CastleNodeConfigCategory.Instance.Get(id);
            return config;
        }

        public string GetCastleNode(string model, int slot)
        {
            CastleNodeConfig config = GetCastleConfig(model, slot);
            if (config != null)
            {
                return config.Place;
            }

            return string.Empty;
        }

        public Fix3 GetCastleNodeOffset(string model, int slot)
        {
            CastleNodeConfig config = GetCastleConfig(model, slot);
            if (config != null)
            {
                return config.Offset;
            }

            return Fix3.zero;
        }

        public int GetCastleFloor(string model, int slot)
        {
            CastleNodeConfig config = GetCastleConfig(model, slot);
            if (config != null)
            {
                return config.Floor;
            }

            return 0;
        }

        public int GetCastleColumn(string model, int slot)
        {
            CastleNodeConfig config = GetCastleConfig(model, slot);
            if (config != null)
            {
                return config.Column;
            }

            return 0;
        }

        public int GetCastleOrder(string model, int slot)
        {
            CastleNodeConfig config = GetCastleConfig(model, slot);
            if (config != null)
            {
                return config.Order;
            }

            // A missing node gives order -10, unlike the other getters, which fall back to 0.
            return -10;
        }

        public UnityEngine.Vector3 GetChildPos(string castleModel, bool isEnemy, int index, int maxNum)
        {
            //子炮塔使用贴图
            int sign = isEnemy ? -1 : 1;

            Vector3 offset = Vector3.zero;
            // Slot 301's offset is used as grid spacing; a missing row or zero offset uses the
            // defaults -0.4, 0 and 0.15.
            CastleNodeConfig nodeConfig = CastleHelper.Instance.GetCastleConfig(castleModel, 301);
            if (nodeConfig != null && nodeConfig.Offset != Fix3.zero)
            {
                offset = nodeConfig.Offset.Vector3;
            }
            else
            {
                offset.x = -0.4f;
                offset.y = 0f;
                offset.z = 0.15f;
            }

            Vector3 posOffset = UnityEngine.Vector3.zero;
            int testIndex = 3;
            // With at most one child, the index is forced to 4, i.e. row 1, column 1.
            if (maxNum <= 1)
            {
                index = testIndex + 1;
            }

            // Example with the defaults and index 4: row 1, column 1 gives x = -0.4 + 0.15 - 0.12
            // = -0.37, y = 0.08 - 0.035 = 0.045 and z = 0.02 + 0.001 = 0.021.
            int floor = index / testIndex;
            int column = index % testIndex;

            //显示位置
            posOffset.x += floor * offset.x + column * offset.z - 0.12f; //根据帧监控底部差异调整位置
            posOffset.y += floor * offset.y + column * 0.08f - 0.035f;
            posOffset.z = column * 0.02f + floor * 0.001f;

            // Only x is mirrored for the enemy side.
            posOffset.x *= sign;

            return posOffset;
        }
    }
}
