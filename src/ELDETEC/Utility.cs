/*
 * Provides a generic tree node and a serializable holder for three translated strings. Each
 * TreeContainer node keeps its value, a link to its parent and a list of child nodes, and every
 * node can act as the root of its own subtree. The public members forward to private static
 * helpers that walk the tree recursively through the child lists, or upward through the parent
 * links for depth. Nodes are matched by their value's Equals, and a search returns the first match
 * in preorder. TranslateText only stores its three strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ELDETEC
{
    #region system class

    #region 木構造を扱う
    public class TreeContainer<T>
    {
        /// <summary>
        /// 木の構造のコンテナ
        /// </summary>
        public TreeContainer(T v)
        {
            // A new node has no parent, so it starts as a root with an empty child list.
            this.parent = null;
            this.children = new List<TreeContainer<T>>();
            this._value = v;
        }

        /// <summary>
        /// 親ノードの取得
        /// </summary>
        public TreeContainer<T> Parent { get { return this.parent; } }

        /// <summary>
        /// 要素
        /// </summary>
        public T Value { get { return this._value; } }

        /// <summary>
        /// 親が存在するかどうか
        /// </summary>
        public bool IsRoot { get { return this.parent == null; } }

        /// <summary>
        /// 子が存在するかどうか
        /// </summary>
        public bool HasChild { get { return (this.CountChildren != 0); } }

        /// <summary>
        /// 子の数
        /// </summary>
        public int CountChildren { get { return this.children.Count; } }

        /// <summary>
        /// ルートを除いた子ノードの数を数える
        /// </summary>
        public int CountAllChildren
        {
            get
            {
                // getChildNodeCount also counts the node it starts from, so starting at -1 leaves
                // that node out; for a root with two leaf children the count goes -1, 0, 1, 2 and
                // returns 2.
                int count = -1;
                getChildNodeCount(this, ref count);
                return count;
            }
        }

        /// <summary>
        /// 子の参照
        /// </summary>
        public List<TreeContainer<T>> GetChildren()
        {
            // Returns the node's own list rather than a copy of it, so adding to it directly skips
            // setting the child's parent link.
            return this.children;
        }

        /// <summary>
        /// 深さを求める
        /// </summary>
        public int GetDepth()
        {
            return getDepth(this);
        }

        //ノードの追加
        public TreeContainer<T> Add(T v)
        {
            // Returns the new child, so calling Add on that result builds the next level down.
            return addChild(this, v);
        }

        /// <summary>
        /// 特定ノードを削除
        /// </summary>
        public void Remove(T v)
        {
            // The search covers this node as well as its descendants, and only the first match is
            // removed.
            removeChild(this, v);
        }

        /// <summary>
        /// ノードを全列挙する(debug用)
        /// </summary>
        public void DumpAllNode()
        {
            dumpAllNode(this);
        }

        /// <summary>
        /// ノードをクリアする
        /// </summary>
        public void Clear()
        {
            clear(this);
        }

        public bool Contains(T v)
        {
            // Checks this node before its children, so the result is true as soon as any node in
            // the preorder walk matches.
            if (this.Value.Equals(v))
            {
                return true;
            }

            foreach (var child in this.GetChildren())
            {
                if (child.Contains(v))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ノードを全列挙する(再帰処理用)
        /// </summary>
        static void dumpAllNode(TreeContainer<T> t)
        {
            var name = (t.Value == null) ? "null" : t.Value.ToString();
            // The width is four columns per depth level plus the name's length, so PadLeft indents
            // by four spaces per level; at depth 2, "abc" is padded to 11 characters with 8
            // leading spaces.
            var p = 4 * getDepth(t) + name.Length;

            Debug.Log(name.PadLeft(p));

            if (t.HasChild)
            {
                foreach (var child in t.GetChildren())
                {
                    dumpAllNode(child);
                }
            }
        }

        /// <summary>
        /// 子ノードの追加
        /// </summary>
        static TreeContainer<T> addChild(TreeContainer<T> parent_node, T child_value)
        {
            var child = new TreeContainer<T>(child_value);

            // The parent link and the parent's child list are set together, which keeps IsRoot,
            // GetDepth and the downward walks consistent.
            child.parent = parent_node;
            parent_node.children.Add(child);
            return child;
        }

        /// <summary>
        /// 子ノードの削除
        /// </summary>
        static void removeChild(TreeContainer<T> t, T v)
        {
            // Preorder depth-first search, so when values repeat, the match nearest the top and
            // left is the one taken.
            var child = searchChild(t, v);
            if (child == null)
            {
                return;
            }

            // The whole subtree under the match is detached first, so its descendants are left as
            // roots with no links back to the removed node.
            clear(child);
            // A matched root keeps existing but ends up childless, because it has no parent list
            // to be removed from.
            if (!child.IsRoot)
            {
                child.Parent.GetChildren().Remove(child);
            }
        }

        /// <summary>
        /// 子ノードの検索
        /// </summary>
        static TreeContainer<T> searchChild(TreeContainer<T> t, T v)
        {
            if (t.Value.Equals(v))
            {
                return t;
            }

            foreach (var child in t.GetChildren())
            {
                var result = searchChild(child, v);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// 子ノードの削除
        /// </summary>
        static void clear(TreeContainer<T> node)
        {
            if (!node.HasChild)
            {
                return;
            }

            foreach (var child in node.GetChildren())
            {
                clear(child);

                // Clearing the parent link turns each detached child into a root, so GetDepth on
                // it returns 0.
                child.parent = null;
            }
            // clear(child) emptied each child's own list; node's own list is emptied after the
            // loop, so the list being iterated is not modified.
            node.GetChildren().Clear();
        }

        /// <summary>
        /// 子ノードの数を数える
        /// </summary>
        static void getChildNodeCount(TreeContainer<T> node, ref int count)
        {
            // Counts the current node before recursing, giving one per node in the subtree.
            count++;
            if (node.HasChild)
            {
                foreach (var child in node.GetChildren())
                {
                    getChildNodeCount(child, ref count);
                }
            }
        }

        /// <summary>
        /// 深さを求める
        /// </summary>
        static int getDepth(TreeContainer<T> t)
        {
            var depth = 0;
            var node = t;
            // Counts parent links up to the root; a root has depth 0 and its direct child has
            // depth 1.
            while (!node.IsRoot)
            {
                node = node.Parent;
                depth++;
            }

            return depth;
        }

        /// <summary> 親ノード。 </summary>
        TreeContainer<T> parent;

        /// <summary> 子ノード。 </summary>
        List<TreeContainer<T>> children;

        /// <summary> ノードの値。 </summary>
        T _value;
    }
    #endregion

    #region translate text
    /// <summary>
    /// Marked serializable so Unity can store the three public string fields, one per language.
    /// </summary>
    [System.Serializable]
    public class TranslateText
    {
        public string jp;
        public string eng;
        public string kr;

        public TranslateText(string jp_, string eng_, string kr_)
        {
            jp = jp_;
            eng = eng_;
            kr = kr_;
        }
    }
    #endregion

    #endregion

}
