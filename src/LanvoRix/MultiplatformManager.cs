/*
 * Lazily creates the Android native and social bindings on first access and caches them, so later
 * accesses return the same instance.
 */
using LanvoRix.Ads;
using IXBERO.Core;
using UnityEngine;

namespace LanvoRix {
    public sealed class MultiplatformManager : Singleton<MultiplatformManager> {
        INativeBindings _NativeBindings;
        ISocialBindings _SocialBindings;

        public INativeBindings NativeBindings {
            get {
                if (_NativeBindings == null) {
                    _NativeBindings = new NativeAndroidBindings();
                }
                return _NativeBindings;
            }
        }

        public ISocialBindings SocialBindings {
            get {
                if (_SocialBindings == null) {
                    _SocialBindings = new SocialAndroidBindings();
                }
                return _SocialBindings;
            }
        }
    }
}
