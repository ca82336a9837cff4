/*
 * Extension overloads that run a Web request with Runtime.instance as its host. The string and
 * Hash overloads wrap the caller's callback so it receives the response text or the parsed hash
 * instead of the Web object.
 */
using System;
using Vellatix;
using UnityEngine;

namespace Vellatix
{
    public static class WebUtils
    {
        /// <summary>
        /// Leaving out the callback selects this overload, which runs the request with a null
        /// completion callback.
        /// </summary>
        public static void Post(this Web web, Action<Web> completed = null)
        {
            web.Post(Runtime.instance, completed);
        }

        public static void Post(this Web web, Action<string> completed)
        {
            Post(web, (result) => completed(result.text));
        }

        public static void Post(this Web web, Action<Hash> completed)
        {
            Post(web, (result) => completed(result.hash));
        }

        public static void Get(this Web web, Action<Web> completed = null)
        {
            web.Get(Runtime.instance, completed);
        }

        public static void Get(this Web web, Action<string> completed)
        {
            Get(web, (result) => completed(result.text));
        }

        public static void Get(this Web web, Action<Hash> completed)
        {
            Get(web, (result) => completed(result.hash));
        }

        public static void GetTexture(this Web web, Action<Texture2D> completed)
        {
            web.GetTexture(Runtime.instance, completed);
        }
    }
}
