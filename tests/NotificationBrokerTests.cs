/*
 * Tests the broker that dispatches named notifications to registered handlers. Instance is one
 * shared object, so the tests use a name of their own and unregister every handler they add,
 * leaving no state for other tests.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZalmeVan.CommunicateToLucy;

namespace ZalmeVan.Tests
{
    public class NotificationBrokerTests
    {
        [Fact]
        public void HandlersRunInOrderUntilUnregistered()
        {
            var broker = NotificationBroker.Instance;
            var calls = new List<string>();
            var data = new Dictionary<int, object> { { 1, "x" } };
            object sender = new object();
            // This handler checks that sender and data reach it as the very objects that were
            // posted.
            NotificationHandler first = (s, d) => { Assert.Same(sender, s); Assert.Same(data, d); calls.Add("first"); };
            NotificationHandler second = (s, d) => calls.Add("second");
            broker.Register(first, "broker-test");
            broker.Register(second, "broker-test");

            broker.PostNotification("broker-test", sender, data);
            // Handlers run in the order they were registered.
            Assert.Equal(new[] { "first", "second" }, calls);

            broker.Unregister(first, "broker-test");
            calls.Clear();
            broker.PostNotification("broker-test", sender, data);
            Assert.Equal(new[] { "second" }, calls);

            // A handler that unregisters itself while it runs leaves the later ones running.
            NotificationHandler once = null;
            // once is first assigned null so that the lambda can refer to itself when it
            // unregisters.
            once = (s, d) => { calls.Add("once"); broker.Unregister(once, "broker-test"); };
            broker.Register(once, "broker-test");
            broker.Register(first, "broker-test");
            calls.Clear();
            broker.PostNotification("broker-test", sender, data);
            // The order follows registration: second, then once, then first, which still runs
            // after once has removed itself mid-dispatch.
            Assert.Equal(new[] { "second", "once", "first" }, calls);
            broker.Unregister(first, "broker-test");

            calls.Clear();
            // Posting a name with no handlers, and without sender or data, calls nothing.
            broker.PostNotification("nobody-registered");
            Assert.Empty(calls);
            broker.Unregister(second, "broker-test");
        }

        [Fact]
        public void NullHandlerAndEmptyNameAreRefused()
        {
            var broker = NotificationBroker.Instance;
            // A null handler, an empty name, and a null name when posting are each refused with
            // the matching exception.
            Assert.Throws<ArgumentNullException>(() => broker.Register(null, "name"));
            Assert.Throws<ArgumentException>(() => broker.Register((s, d) => { }, ""));
            Assert.Throws<ArgumentNullException>(() => broker.PostNotification(null));
        }
    }
}
