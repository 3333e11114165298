/*
 * Runs both TestCase scenarios, which print their approval checks to the console.
 */
#:project src/DbC.csproj
var test = new Zenbenex.OpenSources.DbC.TestDriven.TestCase();
test.test001();
test.test002();
