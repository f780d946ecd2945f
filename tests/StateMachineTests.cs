/*
 * Checks MultiStateMachine<T> rules. A rule lists states that must be set, states that must not be
 * set and an any-of list, and it runs its enter action when its match turns true and its exit
 * action when the match turns false. Each rule is registered with an owner that can remove it
 * later. Since statics live once per enum type, each test uses its own enum to start with an empty
 * machine.
 */
using System.Collections.Generic;
using CALMENO;
using Xunit;

namespace Tests
{
    public class StateMachineTests
    {
        // Each test uses its own enum, so each has a fresh machine (one static instance per enum type).
        enum A { One, Two, Three }
        enum B { One, Two, Three }
        enum C { One, Two, Three }
        enum D { One, Two, Three }

        [Fact]
        public void RuleFiresOnlyWhenItsMatchChanges()
        {
            var log = new List<string>();
            // The rule needs One and forbids Two; the returned flag is its current match, which is
            // false while no state is set.
            var active = MultiStateMachine<A>.AddStatesAction(new[] { A.One }, new[] { A.Two }, null,
                () => log.Add("on"), () => log.Add("off"), this);
            Assert.False(active);

            MultiStateMachine<A>.SetState(A.One);
            // Setting a state that is already set changes nothing, and Three does not concern the
            // rule, so "on" fires once.
            MultiStateMachine<A>.SetState(A.One);
            MultiStateMachine<A>.SetState(A.Three);
            Assert.Equal(new[] { "on" }, log);

            MultiStateMachine<A>.SetState(A.Two);
            // Unsetting Two restores the match and fires "on"; the second unset is no change.
            MultiStateMachine<A>.UnSetState(A.Two);
            MultiStateMachine<A>.UnSetState(A.Two);
            Assert.Equal(new[] { "on", "off", "on" }, log);
            Assert.True(MultiStateMachine<A>.IsStateSet(A.One));
        }

        [Fact]
        public void AnySetNeedsOneOfItsStatesAndAnEmptyListNeverMatches()
        {
            var any = 0;
            var empty = 0;
            // Matches when Two or Three is set; the counter goes up on enter and down on exit.
            MultiStateMachine<B>.AddStatesAction(null, null, new[] { B.Two, B.Three }, () => any++, () => any--, this);
            MultiStateMachine<B>.AddStatesAction(null, null, new B[0], () => empty++, null, this);

            MultiStateMachine<B>.SetState(B.One);
            Assert.Equal(0, any);
            MultiStateMachine<B>.SetState(B.Three);
            // Two is set while Three already matches, so the rule does not enter again and the
            // count stays 1.
            MultiStateMachine<B>.SetState(B.Two);
            Assert.Equal(1, any);
            Assert.True(MultiStateMachine<B>.IsAnyStateSet(new[] { B.One, B.Two }));
            Assert.False(MultiStateMachine<B>.IsAnyStateSet(new B[0]));
            // A rule with an empty any-of list never entered.
            Assert.Equal(0, empty);
        }

        [Fact]
        public void RemovedOwnersRulesFireNoMore()
        {
            var owner = new object();
            var calls = 0;
            MultiStateMachine<C>.AddStatesAction(new[] { C.One }, null, null, () => calls++, () => calls++, owner);
            // Removing by owner drops the rule before any state change can fire it.
            MultiStateMachine<C>.RemoveAllStatesActionsWithOwner(owner);
            MultiStateMachine<C>.SetState(C.One);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void SetUnsetAndResetChangeSeveralStatesInOnePass()
        {
            var log = new List<string>();
            MultiStateMachine<D>.AddStatesAction(new[] { D.Two }, new[] { D.One }, null, () => log.Add("on"), () => log.Add("off"), this);
            MultiStateMachine<D>.SetState(D.One);

            // Unsetting One and setting Two in one call: the rule sees the end result only.
            MultiStateMachine<D>.SetUnsetStates(new[] { D.Two }, new[] { D.One });
            Assert.Equal(new[] { "on" }, log);

            // Resetting clears every state not listed, so Two goes and the rule fires "off".
            MultiStateMachine<D>.ResetStatesTo(new[] { D.Three });
            Assert.Equal(new[] { "on", "off" }, log);
            Assert.False(MultiStateMachine<D>.IsStateSet(D.Two));
            Assert.True(MultiStateMachine<D>.IsStateSet(D.Three));
        }
    }
}
