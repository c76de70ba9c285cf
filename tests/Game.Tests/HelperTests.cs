/*
 * Checks that RichTextMarkup wraps its text tag by tag and that ObjectPool hands back an object
 * returned to it.
 */
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.ObjectPooling;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class HelperTests : EngineTest
    {
        [Fact]
        public void RichTextMarkupNestsTagsFromTheInsideOut()
        {
            // Each setter wraps what is already there, so bold ends up innermost and colour
            // outermost, with red written as #FF0000FF.
            var text = new RichTextMarkup("x").SetBold().SetItalic().SetSize(20).SetColor(Color.red).ToString();
            Assert.Equal("<color=#FF0000FF><size=20><i><b>x</b></i></size></color>", text);
            Assert.Equal("x", new RichTextMarkup("x").ToString());
            // string.Format calls ToString on the markup object.
            Assert.Equal("a <b>x</b>", string.Format("a {0}", new RichTextMarkup("x").SetBold()));
        }

        [Fact]
        public void ObjectPoolHandsOutAReturnedObjectAgain()
        {
            var prefab = new GameObject("Bullet");
            var pool = ObjectPool.CreateObjectPool("bullets", prefab, 1);
            // A second create with the same name returns the existing pool, so the null prefab and
            // the size of 5 are ignored.
            Assert.Same(pool, ObjectPool.CreateObjectPool("bullets", null, 5));

            var first = pool.GetObject();
            Assert.True(first.gameObject.activeSelf);
            Assert.Null(first.transform.parent);
            var second = pool.GetObject();
            Assert.NotSame(first, second);

            // Deactivating the object returns it to the pool after a frame: it is moved under the
            // pool and is the next one handed out.
            first.gameObject.SetActive(false);
            EngineLoop.Step();
            Assert.Same(pool.transform, first.transform.parent);
            Assert.Same(first, pool.GetObject());
        }
    }
}
