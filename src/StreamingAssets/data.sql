-- Config database of the game, as SQL text (SQLite). Loaded into data.sqlite by Farmland.Platform.
-- One CREATE TABLE per [Table] class. Columns are the class's public fields in declaration order, as
-- DataMgr.BuildQuery selects them and GenericParse reads them: int/bool -> INTEGER, float -> REAL, the rest TEXT.
-- Lists are delimited text as DataMgr splits them: List<int|float|string> '1_2_3' (or the field's [Split(S1)]:
-- mapList.bubblePattern1/2, timeSpawnGoiType, goiType use '|'); KeyValuePair '<itemId>#<n>' (never empty);
-- List<KeyValuePair> 'k#v_k#v'; List<List<int>> 'a_b|c_d'; List<List<List<float>>> 'a&b_c&d|...'.
-- Each table is dropped and created again, so the script can be run over an existing data.sqlite.
-- Item ids: 1 coin, 2 bubble, 3 diamond, 4 bird, 5 exp; 21xx/22xx resources; 3301 egg; 50xx dinosaurs.

-- ======================================================================
-- Start, island and text
-- ======================================================================

-- island: IslandConfigData (Assets/UXF/Scripts/Configs/IslandData.cs)
DROP TABLE IF EXISTS `island`;
CREATE TABLE `island` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `unlocklevel` INTEGER NOT NULL,
  `truncX` INTEGER NOT NULL,
  `truncZ` INTEGER NOT NULL,
  `scene` TEXT NOT NULL,
  `islandType` INTEGER NOT NULL
);
INSERT INTO `island` VALUES (1, 'Home Island', 1, 4, 4, 'Island1', 1);
INSERT INTO `island` VALUES (2, 'Sunny Island', 1, 4, 4, 'Island2', 1);
INSERT INTO `island` VALUES (101, 'Huge Habitat', 1, 4, 4, 'HugeHabitat', 2);

-- config: ConfigData (Assets/UXF/Scripts/Configs/ConfigData.cs)
DROP TABLE IF EXISTS `config`;
CREATE TABLE `config` (
  `Animal_Adult_Level` INTEGER NOT NULL,
  `Animal_Breed_Level` INTEGER NOT NULL,
  `FanPage` TEXT NOT NULL,
  `Girl_Name` TEXT NOT NULL,
  `Dino_Meno_Reward` INTEGER NOT NULL,
  `homeIsland` INTEGER NOT NULL,
  `MaxPlayerLevel` INTEGER NOT NULL,
  `MaxWorldNum` INTEGER NOT NULL,
  `BreedingBirdCount` INTEGER NOT NULL,
  `exchangeRateCoin` REAL NOT NULL,
  `exchangeRateBubble` REAL NOT NULL,
  `Ind_Max_Spd` REAL NOT NULL,
  `Ind_Max_Boost` REAL NOT NULL,
  `Ind_Max_Stamina` REAL NOT NULL,
  `Ind_Max_Load` REAL NOT NULL,
  `Ind_Max_Strength` REAL NOT NULL,
  `Ind_Min_Spd` REAL NOT NULL,
  `Ind_Min_Boost` REAL NOT NULL,
  `Ind_Min_Stamina` REAL NOT NULL,
  `Ind_Min_Load` REAL NOT NULL,
  `Ind_Min_Strength` REAL NOT NULL,
  `StunMinTime` REAL NOT NULL,
  `hatchParaMin` TEXT NOT NULL,
  `hatchParaMax` TEXT NOT NULL,
  `HatchCaveResourceQualityBuildingUnlockLevel_1` INTEGER NOT NULL,
  `HatchCaveResourceQualityBuildingUnlockLevel_2` INTEGER NOT NULL,
  `HatchParaInit` TEXT NOT NULL,
  `AnyIslandID` INTEGER NOT NULL,
  `dashStunTimeSlope` REAL NOT NULL,
  `dashStunTimeIntercept` REAL NOT NULL,
  `specialDashStunTimeSlope` REAL NOT NULL,
  `specialDashStunTimeIntercept` REAL NOT NULL,
  `Const_Load_SpeedDecrease` REAL NOT NULL,
  `Const_Load_SpeedMin` REAL NOT NULL,
  `qteAddSlope` REAL NOT NULL,
  `qteAddIntercept` REAL NOT NULL,
  `boostIndSlope` REAL NOT NULL,
  `boostIndIntercept` REAL NOT NULL,
  `speedIndSlope` REAL NOT NULL,
  `speedIndIntercept` REAL NOT NULL,
  `strengthIndSlope` REAL NOT NULL,
  `strengthIndIntercept` REAL NOT NULL,
  `specialHatchEggs` TEXT NOT NULL,
  `HugeHabitatMaxShowNum` INTEGER NOT NULL,
  `Spawn_Limit_Check_Interval` REAL NOT NULL,
  `HarvestMinProp` REAL NOT NULL,
  `HarvestMinPropField` REAL NOT NULL,
  `DailyQuestUnlockLevel` INTEGER NOT NULL
);
INSERT INTO `config` VALUES (2, 2, 'https://www.social.example/game-fanpage/', 'Emma', 1000, 1, 10, 5, 5, 10.0, 10.0, 20.0, 200.0, 300.0, 50.0, 100.0, 1.0, 10.0, 10.0, 1.0, 1.0, 0.5, '0_0_0', '10_10_10', 2, 3, '5_5_5', -1, 0.1, 0.5, 0.1, 1.0, 0.15, 0.4, 0.01, 0.05, 1.0, 0.0, 1.0, 0.0, 1.0, 0.0, '301', 10, 5.0, 0.5, 0.5, 1);

-- dialogue: StoryConfigData (Assets/UXF/Scripts/Configs/StoryConfigData.cs)
DROP TABLE IF EXISTS `dialogue`;
CREATE TABLE `dialogue` (
  `id` INTEGER NOT NULL,
  `story` TEXT NOT NULL,
  `emotionIndex` TEXT NOT NULL,
  `roleName` TEXT NOT NULL
);
INSERT INTO `dialogue` VALUES (1001, 'Story1001a_Story1001b_Story1001c', '0_1_0', 'RoleGirl_RoleGirl_RoleGirl');
INSERT INTO `dialogue` VALUES (1006, 'Story1006a', '0', 'RoleGirl');
INSERT INTO `dialogue` VALUES (1007, 'Story1007a', '0', 'RoleGirl');
INSERT INTO `dialogue` VALUES (1101, 'Story1101a_Story1101b', '0_1', 'RoleGirl_RoleDino');

-- translation: TranslationData (Assets/UXF/Scripts/Configs/TranslationData.cs)
DROP TABLE IF EXISTS `translation`;
CREATE TABLE `translation` (
  `id` TEXT NOT NULL,
  `en` TEXT NOT NULL
);
INSERT INTO `translation` VALUES ('UI_Text_0001', 'Only adult dinosaurs can go exploring. Dinosaurs grow up at level {0}.');
INSERT INTO `translation` VALUES ('UI_Text_0002', 'Repair the dock first.');
INSERT INTO `translation` VALUES ('UI_Text_0006', 'No male dinosaur can breed right now.');
INSERT INTO `translation` VALUES ('UI_Text_0007', 'You have no male dinosaur yet.');
INSERT INTO `translation` VALUES ('UI_Text_0008', 'You have no female dinosaur yet.');
INSERT INTO `translation` VALUES ('UI_Text_0009', 'No female dinosaur can breed right now.');
INSERT INTO `translation` VALUES ('UI_Text_0011', 'This dinosaur is busy.');
INSERT INTO `translation` VALUES ('UI_Text_0015', 'Friends are coming soon.');
INSERT INTO `translation` VALUES ('UI_Text_0016', 'Build the breed house first.');
INSERT INTO `translation` VALUES ('UI_Text_0017', 'Upgrade the {0} to get this.');
INSERT INTO `translation` VALUES ('UI_Text_0018', 'You need an adult dinosaur to gather this. Dinosaurs grow up at level {0}.');
INSERT INTO `translation` VALUES ('UI_Text_0020', 'Unlocks at level {0}.');
INSERT INTO `translation` VALUES ('UI_Text_0021', 'The {0} is busy breeding.');
INSERT INTO `translation` VALUES ('UI_Text_0022', 'Unlock the {0} first.');
INSERT INTO `translation` VALUES ('UI_Text_0023', 'You are already dashing.');
INSERT INTO `translation` VALUES ('UI_Text_0024', 'Notice');
INSERT INTO `translation` VALUES ('UI_Text_0025', 'Your storage is full. Sell or use some items first.');
INSERT INTO `translation` VALUES ('UI_Text_0026', 'Keep at least three dinosaurs: this one cannot be sold.');
INSERT INTO `translation` VALUES ('UI_Text_0027', 'Notice');
INSERT INTO `translation` VALUES ('UI_Text_0028', 'Leave the huge habitat?');
INSERT INTO `translation` VALUES ('UI_Text_0033', 'Sell {0}?');
INSERT INTO `translation` VALUES ('UI_Text_0034', 'Store closed');
INSERT INTO `translation` VALUES ('UI_Text_0035', 'The store is not available right now.');
INSERT INTO `translation` VALUES ('UI_Text_0036', 'Breed');
INSERT INTO `translation` VALUES ('UI_Text_0040', 'Start breeding these two dinosaurs?');
INSERT INTO `translation` VALUES ('UI_Text_0042', 'Birds: {0}');
INSERT INTO `translation` VALUES ('UI_Text_0043', 'Used: {0}');
INSERT INTO `translation` VALUES ('UI_Text_0044', 'View');
INSERT INTO `translation` VALUES ('UI_Text_0046', 'The breed house is busy.');
INSERT INTO `translation` VALUES ('UI_Text_0049', 'Not enough');
INSERT INTO `translation` VALUES ('UI_Text_0050', 'You do not have enough items.');
INSERT INTO `translation` VALUES ('UI_Text_0051', 'Go to the other island to do this?');
INSERT INTO `translation` VALUES ('UI_Text_0052', 'This building is on another island. Go there?');
INSERT INTO `translation` VALUES ('UI_Text_0053', 'Your dinosaur is on another island. Go there?');
INSERT INTO `translation` VALUES ('UI_Text_0054', 'The order board is on another island. Go there?');
INSERT INTO `translation` VALUES ('UI_Text_0055', 'The breed house is on another island. Go there?');
INSERT INTO `translation` VALUES ('UI_Text_0058', 'Not enough dock energy.');
INSERT INTO `translation` VALUES ('UI_Text_0059', 'This dinosaur has no stable.');
INSERT INTO `translation` VALUES ('UI_Text_0060', 'Unlock area');
INSERT INTO `translation` VALUES ('UI_Text_0061', 'Unlock this area?');
INSERT INTO `translation` VALUES ('UI_Text_0065', 'Unlock this area first.');
INSERT INTO `translation` VALUES ('UI_Text_0066', 'Finish now?');
INSERT INTO `translation` VALUES ('UI_Text_0067', '{0} is busy.');
INSERT INTO `translation` VALUES ('UI_Text_0068', 'Leave now? You keep what you gathered.');
INSERT INTO `translation` VALUES ('UI_Text_0069', ' is out roaming.');
INSERT INTO `translation` VALUES ('UI_Text_0070', ' is already in a stable.');
INSERT INTO `translation` VALUES ('UI_Text_0073', 'Remove this decoration?');
INSERT INTO `translation` VALUES ('UI_Text_0074', 'Buy this blueprint?');
INSERT INTO `translation` VALUES ('UI_Text_0077', 'Give the order reward to the altar?');
INSERT INTO `translation` VALUES ('UI_Text_0080', 'Buildings');
INSERT INTO `translation` VALUES ('UI_Text_0081', 'Decorations');
INSERT INTO `translation` VALUES ('UI_Text_0082', 'Bag');
INSERT INTO `translation` VALUES ('UI_Text_0084', 'Speed');
INSERT INTO `translation` VALUES ('UI_Text_0085', 'Stamina');
INSERT INTO `translation` VALUES ('UI_Text_0086', 'Strength');
INSERT INTO `translation` VALUES ('UI_Text_0087', 'Load');
INSERT INTO `translation` VALUES ('UI_Text_0088', 'Go');
INSERT INTO `translation` VALUES ('UI_Text_0089', 'Select');
INSERT INTO `translation` VALUES ('UI_Text_0091', 'Install this blueprint?');
INSERT INTO `translation` VALUES ('UI_Text_0092', 'No dinosaurs live here yet.');
INSERT INTO `translation` VALUES ('UI_Text_0093', 'You need the huge habitat at level *. Keep at least 3 dinosaurs in the village.');
INSERT INTO `translation` VALUES ('UI_Text_0094', 'The huge habitat unlocks at player level *.');
INSERT INTO `translation` VALUES ('UI_Text_0095', 'The huge habitat is being upgraded.');
INSERT INTO `translation` VALUES ('UI_Text_0096', 'No tribe found.');
INSERT INTO `translation` VALUES ('UI_Text_0097', 'A leader must hand over the tribe before leaving.');
INSERT INTO `translation` VALUES ('UI_Text_0098', 'Leave this tribe?');
INSERT INTO `translation` VALUES ('UI_Text_0099', 'You are already in a tribe.');
INSERT INTO `translation` VALUES ('UI_Text_0100', 'Your level is too low for this tribe.');
INSERT INTO `translation` VALUES ('UI_Text_0101', 'This tribe is full.');
INSERT INTO `translation` VALUES ('UI_Text_0102', 'This tribe name is taken.');
INSERT INTO `translation` VALUES ('UI_Text_0103', 'Please enter a tribe name.');
INSERT INTO `translation` VALUES ('UI_Text_0104', 'Possible dinosaurs:');
INSERT INTO `translation` VALUES ('UI_Text_0105', 'Restore stamina');
INSERT INTO `translation` VALUES ('UI_Text_0106', 'Restore full stamina now?');
INSERT INTO `translation` VALUES ('UI_Text_0107', 'Choose a dinosaur first.');
INSERT INTO `translation` VALUES ('UI_Text_0108', 'Fill this order now?');
INSERT INTO `translation` VALUES ('UI_Text_0109', 'You have no dinosaur that can explore. Dinosaurs grow up at level {0}.');
INSERT INTO `translation` VALUES ('UI_Text_0120', 'New orders');
INSERT INTO `translation` VALUES ('UI_Text_0121', 'Get new orders now?');
INSERT INTO `translation` VALUES ('UI_Text_0122', 'This dinosaur cannot be sold.');
INSERT INTO `translation` VALUES ('UI_Text_0123', 'Your last dinosaur cannot be sold.');
INSERT INTO `translation` VALUES ('UI_Text_0124', 'No free stable.');
INSERT INTO `translation` VALUES ('UI_Text_0125', 'The huge habitat is full.');
INSERT INTO `translation` VALUES ('UI_Text_0126', 'The village stables are full.');
INSERT INTO `translation` VALUES ('UI_Text_0127', ' is busy now.');
INSERT INTO `translation` VALUES ('UI_Text_0128', 'Move {0} to the huge habitat?');
INSERT INTO `translation` VALUES ('UI_Text_0129', ' moved back to the village.');
INSERT INTO `translation` VALUES ('UI_Text_0130', 'You cannot revive any more.');
INSERT INTO `translation` VALUES ('UI_Text_0131', 'Leave now? You lose what you gathered.');
INSERT INTO `translation` VALUES ('UI_Text_0132', 'Join a tribe to play this mode.');
INSERT INTO `translation` VALUES ('UI_Text_0133', 'Locked');
INSERT INTO `translation` VALUES ('UI_Text_0134', 'Upgrade the dock to level {0} to unlock this mode.');
INSERT INTO `translation` VALUES ('UI_Text_0135', 'You already created a team on this map.');
INSERT INTO `translation` VALUES ('UI_Text_0136', 'Unlocks at level {0}.');
INSERT INTO `translation` VALUES ('UI_Text_0137', 'This name is not allowed.');
INSERT INTO `translation` VALUES ('UI_Text_0138', 'Confirm');
INSERT INTO `translation` VALUES ('UI_Text_0139', 'Remove this member from the tribe?');
INSERT INTO `translation` VALUES ('UI_Text_0140', 'Make this member the leader?');
INSERT INTO `translation` VALUES ('UI_Text_0141', 'Coming soon.');
INSERT INTO `translation` VALUES ('UI_Text_0142', 'You can ask again later.');
INSERT INTO `translation` VALUES ('UI_Text_0143', 'Upgrade the dock to level {0} to join.');
INSERT INTO `translation` VALUES ('UI_Text_0144', 'You do not have this item.');
INSERT INTO `translation` VALUES ('UI_Text_0145', 'Not enough dock energy.');
INSERT INTO `translation` VALUES ('UI_Text_0146', 'You are already in this team.');
INSERT INTO `translation` VALUES ('UI_Text_0147', 'This team is full.');
INSERT INTO `translation` VALUES ('UI_Text_0148', 'Remove from team: ');
INSERT INTO `translation` VALUES ('UI_Text_0149', 'Leave this team?');
INSERT INTO `translation` VALUES ('UI_Text_0150', 'This team was not found.');
INSERT INTO `translation` VALUES ('UI_Text_0151', 'The team has already started.');
INSERT INTO `translation` VALUES ('UI_Text_0152', 'The team exploration has not begun.');
INSERT INTO `translation` VALUES ('UI_Text_0153', 'The team was dismissed.');
INSERT INTO `translation` VALUES ('UI_Text_0154', 'This member is in a team.');
INSERT INTO `translation` VALUES ('UI_Text_0155', 'The map changed. Back to the island.');
INSERT INTO `translation` VALUES ('UI_Text_0156', 'This name is already taken.');
INSERT INTO `translation` VALUES ('UI_Text_0157', 'No tribe member is online.');
INSERT INTO `translation` VALUES ('UI_Text_0158', 'Unlock this area first.');
INSERT INTO `translation` VALUES ('UI_Text_0159', 'The breed house is busy.');
INSERT INTO `translation` VALUES ('UI_Text_0160', 'The hatch cave is busy.');
INSERT INTO `translation` VALUES ('UI_Text_0161', 'The hatch cave is in use.');
INSERT INTO `translation` VALUES ('UI_Text_0162', 'Purchase complete.');
INSERT INTO `translation` VALUES ('UI_Text_0163', 'This dinosaur is busy.');
INSERT INTO `translation` VALUES ('UI_Text_0164', 'Build the headquarters first.');
INSERT INTO `translation` VALUES ('UI_Text_0165', 'Guards unlock with the talent temple.');
INSERT INTO `translation` VALUES ('UI_Text_0167', ' is breeding.');
INSERT INTO `translation` VALUES ('UI_Text_0168', ' is on a convoy.');
INSERT INTO `translation` VALUES ('UI_Text_0169', ' is filling an order.');
INSERT INTO `translation` VALUES ('UI_Text_0170', ' is exploring.');
INSERT INTO `translation` VALUES ('UI_Text_0171', ' is guarding the ');
INSERT INTO `translation` VALUES ('UI_Text_0219', 'Leave and keep your gathering.');
INSERT INTO `translation` VALUES ('UI_Text_0220', 'Leave and lose your gathering.');
INSERT INTO `translation` VALUES ('UI_Text_0221', 'Join a tribe to play together.');
INSERT INTO `translation` VALUES ('UI_Text_0222', 'Search by name or #id.');
INSERT INTO `translation` VALUES ('UI_Text_0223', 'Create your own tribe.');
INSERT INTO `translation` VALUES ('UI_Text_0239', 'Buy energy');
INSERT INTO `translation` VALUES ('UI_Text_0240', 'Buy {0} dock energy?');
INSERT INTO `translation` VALUES ('UI_Text_0241', 'You cannot buy more energy today.');
INSERT INTO `translation` VALUES ('UI_Text_0243', 'Finish the previous map first.');
INSERT INTO `translation` VALUES ('UI_Text_0245', 'Claim your help first.');
INSERT INTO `translation` VALUES ('UI_Text_0254', 'Done');
INSERT INTO `translation` VALUES ('UI_Text_0255', '{0}/{1}');
INSERT INTO `translation` VALUES ('RoleGirl', 'Emma');
INSERT INTO `translation` VALUES ('RoleDino', 'Dino');
INSERT INTO `translation` VALUES ('Story1001a', 'Welcome to Dino Island! I am Emma.');
INSERT INTO `translation` VALUES ('Story1001b', 'These dinosaurs need a good home. Let us build one together.');
INSERT INTO `translation` VALUES ('Story1001c', 'Tap a building to see what it does.');
INSERT INTO `translation` VALUES ('Story1006a', 'We need a female dinosaur for breeding. Let me show you one.');
INSERT INTO `translation` VALUES ('Story1007a', 'We need a male dinosaur for breeding. Let me show you one.');
INSERT INTO `translation` VALUES ('Story1101a', 'Your dinosaur is dreaming of a faraway valley.');
INSERT INTO `translation` VALUES ('Story1101b', 'Roar!');

-- skipTime: SkipTimeConfigData (Assets/UXF/Scripts/Configs/SkipTimeConfigData.cs)
DROP TABLE IF EXISTS `skipTime`;
CREATE TABLE `skipTime` (
  `id` INTEGER NOT NULL,
  `time` INTEGER NOT NULL,
  `cost` TEXT NOT NULL
);
INSERT INTO `skipTime` VALUES (1, 0, '3#0');
INSERT INTO `skipTime` VALUES (2, 60, '3#1');
INSERT INTO `skipTime` VALUES (3, 3600, '3#20');
INSERT INTO `skipTime` VALUES (4, 86400, '3#200');
-- ======================================================================
-- Items and resources
-- ======================================================================

-- item: ItemConfigData (Assets/UXF/Scripts/Configs/ItemConfigData.cs)
DROP TABLE IF EXISTS `item`;
CREATE TABLE `item` (
  `id` INTEGER NOT NULL,
  `typeId` INTEGER NOT NULL,
  `itemID` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `desc` TEXT NOT NULL,
  `itemPrefab` TEXT NOT NULL,
  `packageSort` INTEGER NOT NULL,
  `sellPrice` TEXT NOT NULL,
  `buyPrice` TEXT NOT NULL
);
INSERT INTO `item` VALUES (1, 1, 1, 'Coin', 'Icon/Item/coin', 'Coins buy buildings and upgrades.', '', 1, '1#0', '3#1');
INSERT INTO `item` VALUES (2, 1, 2, 'Bubble', 'Icon/Item/bubble', 'Bubbles are collected by dinosaurs.', '', 2, '2#0', '3#1');
INSERT INTO `item` VALUES (3, 1, 3, 'Diamond', 'Icon/Item/diamond', 'Diamonds speed things up.', '', 3, '3#0', '3#1');
INSERT INTO `item` VALUES (4, 1, 4, 'Breeding Bird', 'Icon/Item/bird', 'Birds help eggs hatch.', '', 4, '4#0', '3#2');
INSERT INTO `item` VALUES (5, 4, 0, 'Experience', 'Icon/Item/exp', 'Experience raises your level.', '', 5, '5#0', '3#1');
INSERT INTO `item` VALUES (2101, 2, 101, 'Wheat', 'Icon/Resource/wheat', 'Wheat for your dinosaurs and orders.', 'Resource/res_wheat', 11, '1#2', '3#1');
INSERT INTO `item` VALUES (2102, 2, 102, 'Berries', 'Icon/Resource/berries', 'Berries for your dinosaurs and orders.', 'Resource/res_berries', 12, '1#3', '3#1');
INSERT INTO `item` VALUES (2201, 2, 201, 'Dino Feed', 'Icon/Resource/dinofeed', 'Dino Feed for your dinosaurs and orders.', 'Resource/res_dinofeed', 11, '1#8', '3#2');
INSERT INTO `item` VALUES (2202, 2, 202, 'Berry Pie', 'Icon/Resource/berrypie', 'Berry Pie for your dinosaurs and orders.', 'Resource/res_berrypie', 12, '1#12', '3#3');
INSERT INTO `item` VALUES (2203, 2, 203, 'Deluxe Feed', 'Icon/Resource/deluxefeed', 'Deluxe Feed for your dinosaurs and orders.', 'Resource/res_deluxefeed', 13, '1#20', '3#4');
INSERT INTO `item` VALUES (3301, 3, 301, 'Jungle Egg', 'Icon/Egg/egg_jungle', 'An egg from the jungle.', '', 30, '1#50', '3#20');
INSERT INTO `item` VALUES (5001, 5, 1001, 'Triceratops', 'Icon/Dino/1001_adult', 'A young Triceratops.', '', 50, '1#100', '3#50');
INSERT INTO `item` VALUES (5002, 5, 1002, 'Stegosaurus', 'Icon/Dino/1002_adult', 'A young Stegosaurus.', '', 50, '1#100', '3#50');
INSERT INTO `item` VALUES (5003, 5, 1003, 'Velociraptor', 'Icon/Dino/1003_adult', 'A young Velociraptor.', '', 50, '1#100', '3#50');
INSERT INTO `item` VALUES (5004, 5, 1004, 'Brontosaurus', 'Icon/Dino/1004_adult', 'A young Brontosaurus.', '', 50, '1#100', '3#50');
INSERT INTO `item` VALUES (6401, 6, 401, 'Cosy Stable Blueprint', 'Icon/Blueprint/cosy', 'Redecorates a stable.', '', 60, '1#10', '3#10');
INSERT INTO `item` VALUES (7801, 7, 801, 'Hay Bed', 'Icon/Furniture/hay_bed', 'A soft bed for a stable.', '', 70, '1#10', '3#5');
INSERT INTO `item` VALUES (8501, 8, 501, 'Swift Stone', 'Icon/Stone/swift', 'A talent stone.', '', 80, '1#30', '3#10');
INSERT INTO `item` VALUES (9601, 9, 601, 'Rough Stone', 'Icon/Stone/rough', 'Identify it to find its talent.', '', 90, '1#10', '3#5');
INSERT INTO `item` VALUES (11401, 11, 401, 'Blueprint Piece', 'Icon/Blueprint/piece', 'Collect pieces to make a blueprint.', '', 110, '1#5', '3#2');
INSERT INTO `item` VALUES (12701, 12, 701, 'Warm Stone', 'Icon/Hatch/warm', 'Raises the egg temperature.', '', 120, '1#5', '3#1');
INSERT INTO `item` VALUES (12702, 12, 702, 'Mist Leaf', 'Icon/Hatch/mist', 'Raises the egg humidity.', '', 121, '1#5', '3#1');
INSERT INTO `item` VALUES (12703, 12, 703, 'Glow Moss', 'Icon/Hatch/glow', 'Raises the egg light.', '', 122, '1#5', '3#1');

-- resource: ResourceConfigData (Assets/UXF/Scripts/Configs/ResourceConfigData.cs)
DROP TABLE IF EXISTS `resource`;
CREATE TABLE `resource` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `prefab` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `unlockLevel` INTEGER NOT NULL,
  `buildingType` INTEGER NOT NULL,
  `buildingLevel` INTEGER NOT NULL,
  `harvestDuration` INTEGER NOT NULL,
  `harvestUnit` INTEGER NOT NULL,
  `harvestExp` INTEGER NOT NULL,
  `produceCost` TEXT NOT NULL,
  `ingredients` TEXT NOT NULL,
  `clanRequestNum` INTEGER NOT NULL,
  `clanRequestReward` TEXT NOT NULL
);
INSERT INTO `resource` VALUES (101, 'Wheat', 'Resource/res_wheat', 'Icon/Resource/wheat', 1, 1004, 1, 2, 1, 1, '3#1', '', 5, '1#20');
INSERT INTO `resource` VALUES (102, 'Berries', 'Resource/res_berries', 'Icon/Resource/berries', 1, 0, 1, 0, 1, 0, '3#1', '', 3, '1#30');
INSERT INTO `resource` VALUES (201, 'Dino Feed', 'Resource/res_dinofeed', 'Icon/Resource/dinofeed', 1, 1005, 1, 3, 1, 2, '3#1', '2101#2', 0, '1#0');
INSERT INTO `resource` VALUES (202, 'Berry Pie', 'Resource/res_berrypie', 'Icon/Resource/berrypie', 1, 1005, 1, 4, 1, 3, '3#1', '2101#1_2102#2', 0, '1#0');
INSERT INTO `resource` VALUES (203, 'Deluxe Feed', 'Resource/res_deluxefeed', 'Icon/Resource/deluxefeed', 1, 1005, 2, 6, 1, 5, '3#1', '2201#1_2102#1', 0, '1#0');

-- orderResource: OrderItemConfigData (Assets/UXF/Scripts/Configs/OrderItemData.cs)
DROP TABLE IF EXISTS `orderResource`;
CREATE TABLE `orderResource` (
  `id` INTEGER NOT NULL,
  `itemType` INTEGER NOT NULL,
  `gotoType` INTEGER NOT NULL,
  `itemName` TEXT NOT NULL,
  `amount` INTEGER NOT NULL,
  `reward` TEXT NOT NULL,
  `desc` TEXT NOT NULL,
  `gatherMap` TEXT NOT NULL
);
INSERT INTO `orderResource` VALUES (1, 2, 1, 'Wheat', 3, '1#60_5#5', 'Grow wheat in a field.', '');
INSERT INTO `orderResource` VALUES (2, 2, 2, 'Berries', 2, '1#80_5#8', 'Gather berries while exploring.', '1_1');
-- ======================================================================
-- Buildings and island areas
-- ======================================================================

-- building: BuildingBaseConfigData (Assets/GameScripts/Data/DataMgr.cs)
DROP TABLE IF EXISTS `building`;
CREATE TABLE `building` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `gridSizeX` INTEGER NOT NULL,
  `gridSizeZ` INTEGER NOT NULL,
  `isFixed` INTEGER NOT NULL,
  `function` INTEGER NOT NULL,
  `maxLevel` INTEGER NOT NULL,
  `island` INTEGER NOT NULL,
  `storable` INTEGER NOT NULL,
  `description` TEXT NOT NULL,
  `texture` TEXT NOT NULL,
  `init` INTEGER NOT NULL,
  `prefabUnbuilt` TEXT NOT NULL,
  `shadow` TEXT NOT NULL
);
INSERT INTO `building` VALUES (1001, 'Farm Center', 4, 4, 1, 1, 3, 1, 0, 'The Farm Center of your island.', 'Icon/Building/farmcenter', 1, 'Buildings/bld_farmcenter_unbuilt', 'Buildings/shadow_4x4');
INSERT INTO `building` VALUES (1002, 'Storage', 3, 3, 0, 2, 3, 1, 0, 'The Storage of your island.', 'Icon/Building/storage', 1, 'Buildings/bld_storage_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1003, 'Stable', 3, 3, 0, 3, 3, -1, 1, 'The Stable of your island.', 'Icon/Building/stable', 0, 'Buildings/bld_stable_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1004, 'Field', 2, 2, 0, 4, 3, -1, 1, 'The Field of your island.', 'Icon/Building/field', 0, 'Buildings/bld_field_unbuilt', 'Buildings/shadow_2x2');
INSERT INTO `building` VALUES (1005, 'Feed Mill', 3, 3, 0, 5, 3, 1, 0, 'The Feed Mill of your island.', 'Icon/Building/feedmill', 1, 'Buildings/bld_feedmill_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1006, 'Market', 3, 3, 0, 11, 3, 1, 0, 'The Market of your island.', 'Icon/Building/market', 1, 'Buildings/bld_market_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1007, 'Breed House', 3, 3, 0, 6, 3, 1, 0, 'The Breed House of your island.', 'Icon/Building/breedhouse', 1, 'Buildings/bld_breedhouse_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1008, 'Order Board', 2, 2, 1, 7, 3, 1, 0, 'The Order Board of your island.', 'Icon/Building/orderboard', 1, 'Buildings/bld_orderboard_unbuilt', 'Buildings/shadow_2x2');
INSERT INTO `building` VALUES (1009, 'Talent Temple', 3, 3, 0, 13, 3, 1, 0, 'The Talent Temple of your island.', 'Icon/Building/talenttemple', 1, 'Buildings/bld_talenttemple_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1010, 'Huge Habitat Gate', 3, 3, 1, 14, 3, 1, 0, 'The Huge Habitat Gate of your island.', 'Icon/Building/hugehabitatgate', 1, 'Buildings/bld_hugehabitatgate_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1011, 'Eleme Station', 3, 3, 0, 16, 3, 1, 0, 'The Eleme Station of your island.', 'Icon/Building/elemestation', 1, 'Buildings/bld_elemestation_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1012, 'Clan Hall', 3, 3, 0, 17, 3, 1, 0, 'The Clan Hall of your island.', 'Icon/Building/clanhall', 1, 'Buildings/bld_clanhall_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1013, 'Flower Bed', 1, 1, 0, 10, 1, -1, 1, 'The Flower Bed of your island.', 'Icon/Building/flowerbed', 0, 'Buildings/bld_flowerbed_unbuilt', 'Buildings/shadow_1x1');
INSERT INTO `building` VALUES (1014, 'Hatch Cave', 3, 3, 0, 18, 3, 1, 0, 'The Hatch Cave of your island.', 'Icon/Building/hatchcave', 1, 'Buildings/bld_hatchcave_unbuilt', 'Buildings/shadow_3x3');
INSERT INTO `building` VALUES (1015, 'Dock', 4, 3, 1, 8, 3, 1, 0, 'The Dock of your island.', 'Icon/Building/dock', 1, 'Buildings/bld_dock_unbuilt', 'Buildings/shadow_4x3');
INSERT INTO `building` VALUES (1016, 'Old Stump', 1, 1, 0, 12, 1, 1, 0, 'The Old Stump of your island.', 'Icon/Building/oldstump', 1, 'Buildings/bld_oldstump_unbuilt', 'Buildings/shadow_1x1');
INSERT INTO `building` VALUES (1017, 'Ferris Wheel', 3, 3, 0, 15, 1, 101, 1, 'The Ferris Wheel of your island.', 'Icon/Building/ferriswheel', 0, 'Buildings/bld_ferriswheel_unbuilt', 'Buildings/shadow_3x3');

-- buildingEntityUpgrade: BuildingUpgradeData (Assets/GameScripts/Data/DataMgr.cs)
DROP TABLE IF EXISTS `buildingEntityUpgrade`;
CREATE TABLE `buildingEntityUpgrade` (
  `buildingID` INTEGER NOT NULL,
  `buildingIndex` INTEGER NOT NULL,
  `level` INTEGER NOT NULL,
  `unlockLevel` INTEGER NOT NULL,
  `upgradeCost` TEXT NOT NULL,
  `upgradeReward` TEXT NOT NULL,
  `mainParams` TEXT NOT NULL,
  `upgradeDuration` REAL NOT NULL,
  `upgradeEndDuration` REAL NOT NULL,
  `animation1` TEXT NOT NULL,
  `animation2` TEXT NOT NULL,
  `upgradeDesc` TEXT NOT NULL,
  `text1` TEXT NOT NULL,
  `text2` TEXT NOT NULL,
  `prefab` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `upgradeAheadCost` TEXT NOT NULL,
  `unlockDesc` TEXT NOT NULL,
  `unlockStory` TEXT NOT NULL,
  `emotionIndex` TEXT NOT NULL,
  `fogNear` TEXT NOT NULL,
  `fogColor` TEXT NOT NULL,
  `picId` TEXT NOT NULL,
  `roleName` TEXT NOT NULL,
  `unlockStoryBefore` TEXT NOT NULL,
  `emotionIndexBefore` TEXT NOT NULL,
  `fogNearBefore` TEXT NOT NULL,
  `fogColorBefore` TEXT NOT NULL,
  `picIdBefore` TEXT NOT NULL,
  `roleNameBefore` TEXT NOT NULL,
  `unlockStoryBeforeTriggerType` INTEGER NOT NULL
);
INSERT INTO `buildingEntityUpgrade` VALUES (1001, 1, 1, 1, '1#50', '5#5', '1_2_20_50', 3.0, 0.0, '', '', 'Level 1 Farm Center.', 'Capacity', 'Speed', 'Buildings/bld_farmcenter_lv1', 'Icon/Building/farmcenter', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1001, 1, 2, 1, '1#100', '5#10', '1_2_40_80', 4.0, 0.0, '', '', 'Level 2 Farm Center.', 'Capacity', 'Speed', 'Buildings/bld_farmcenter_lv2', 'Icon/Building/farmcenter', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1001, 1, 3, 2, '1#150', '5#15', '1_2_60_110', 5.0, 0.0, '', '', 'Level 3 Farm Center.', 'Capacity', 'Speed', 'Buildings/bld_farmcenter_lv3', 'Icon/Building/farmcenter', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1002, 1, 1, 1, '1#50', '5#5', '50', 3.0, 0.0, '', '', 'Level 1 Storage.', 'Capacity', 'Speed', 'Buildings/bld_storage_lv1', 'Icon/Building/storage', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1002, 1, 2, 1, '1#100', '5#10', '80', 4.0, 0.0, '', '', 'Level 2 Storage.', 'Capacity', 'Speed', 'Buildings/bld_storage_lv2', 'Icon/Building/storage', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1002, 1, 3, 2, '1#150', '5#15', '110', 5.0, 0.0, '', '', 'Level 3 Storage.', 'Capacity', 'Speed', 'Buildings/bld_storage_lv3', 'Icon/Building/storage', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 1, 1, 1, '1#100', '5#5', '5_60_1', 3.0, 0.0, '', '', 'Level 1 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv1', 'Icon/Building/stable', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 1, 2, 1, '1#200', '5#10', '10_60_1', 4.0, 0.0, '', '', 'Level 2 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv2', 'Icon/Building/stable', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 1, 3, 2, '1#300', '5#15', '15_60_1', 5.0, 0.0, '', '', 'Level 3 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv3', 'Icon/Building/stable', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 2, 1, 1, '1#100', '5#5', '5_60_1', 3.0, 0.0, '', '', 'Level 1 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv1', 'Icon/Building/stable', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 2, 2, 1, '1#200', '5#10', '10_60_1', 4.0, 0.0, '', '', 'Level 2 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv2', 'Icon/Building/stable', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 2, 3, 2, '1#300', '5#15', '15_60_1', 5.0, 0.0, '', '', 'Level 3 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv3', 'Icon/Building/stable', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 3, 1, 1, '1#100', '5#5', '5_60_1', 3.0, 0.0, '', '', 'Level 1 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv1', 'Icon/Building/stable', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 3, 2, 1, '1#200', '5#10', '10_60_1', 4.0, 0.0, '', '', 'Level 2 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv2', 'Icon/Building/stable', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 3, 3, 2, '1#300', '5#15', '15_60_1', 5.0, 0.0, '', '', 'Level 3 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv3', 'Icon/Building/stable', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 4, 1, 1, '1#100', '5#5', '5_60_1', 3.0, 0.0, '', '', 'Level 1 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv1', 'Icon/Building/stable', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 4, 2, 1, '1#200', '5#10', '10_60_1', 4.0, 0.0, '', '', 'Level 2 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv2', 'Icon/Building/stable', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 4, 3, 2, '1#300', '5#15', '15_60_1', 5.0, 0.0, '', '', 'Level 3 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv3', 'Icon/Building/stable', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 5, 1, 1, '1#100', '5#5', '5_60_1', 3.0, 0.0, '', '', 'Level 1 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv1', 'Icon/Building/stable', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 5, 2, 1, '1#200', '5#10', '10_60_1', 4.0, 0.0, '', '', 'Level 2 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv2', 'Icon/Building/stable', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 5, 3, 2, '1#300', '5#15', '15_60_1', 5.0, 0.0, '', '', 'Level 3 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv3', 'Icon/Building/stable', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 6, 1, 3, '1#100', '5#5', '5_60_1', 3.0, 0.0, '', '', 'Level 1 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv1', 'Icon/Building/stable', '3#5', 'Unlocks at level 3.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 6, 2, 1, '1#200', '5#10', '10_60_1', 4.0, 0.0, '', '', 'Level 2 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv2', 'Icon/Building/stable', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1003, 6, 3, 2, '1#300', '5#15', '15_60_1', 5.0, 0.0, '', '', 'Level 3 Stable.', 'Capacity', 'Speed', 'Buildings/bld_stable_lv3', 'Icon/Building/stable', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1004, 1, 1, 1, '1#20', '5#5', '10_1_2', 2.0, 0.0, '', '', 'Level 1 Field.', 'Capacity', 'Speed', 'Buildings/bld_field_lv1', 'Icon/Building/field', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1004, 1, 2, 1, '1#40', '5#10', '20_1_2', 2.0, 0.0, '', '', 'Level 2 Field.', 'Capacity', 'Speed', 'Buildings/bld_field_lv2', 'Icon/Building/field', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1004, 1, 3, 2, '1#60', '5#15', '30_1_2', 2.0, 0.0, '', '', 'Level 3 Field.', 'Capacity', 'Speed', 'Buildings/bld_field_lv3', 'Icon/Building/field', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1004, 2, 1, 1, '1#20', '5#5', '10_1_2', 2.0, 0.0, '', '', 'Level 1 Field.', 'Capacity', 'Speed', 'Buildings/bld_field_lv1', 'Icon/Building/field', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1004, 2, 2, 1, '1#40', '5#10', '20_1_2', 2.0, 0.0, '', '', 'Level 2 Field.', 'Capacity', 'Speed', 'Buildings/bld_field_lv2', 'Icon/Building/field', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1004, 2, 3, 2, '1#60', '5#15', '30_1_2', 2.0, 0.0, '', '', 'Level 3 Field.', 'Capacity', 'Speed', 'Buildings/bld_field_lv3', 'Icon/Building/field', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1004, 3, 1, 2, '1#20', '5#5', '10_1_2', 2.0, 0.0, '', '', 'Level 1 Field.', 'Capacity', 'Speed', 'Buildings/bld_field_lv1', 'Icon/Building/field', '3#5', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1004, 3, 2, 1, '1#40', '5#10', '20_1_2', 2.0, 0.0, '', '', 'Level 2 Field.', 'Capacity', 'Speed', 'Buildings/bld_field_lv2', 'Icon/Building/field', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1004, 3, 3, 2, '1#60', '5#15', '30_1_2', 2.0, 0.0, '', '', 'Level 3 Field.', 'Capacity', 'Speed', 'Buildings/bld_field_lv3', 'Icon/Building/field', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1005, 1, 1, 1, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Feed Mill.', 'Capacity', 'Speed', 'Buildings/bld_feedmill_lv1', 'Icon/Building/feedmill', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1005, 1, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Feed Mill.', 'Capacity', 'Speed', 'Buildings/bld_feedmill_lv2', 'Icon/Building/feedmill', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1005, 1, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Feed Mill.', 'Capacity', 'Speed', 'Buildings/bld_feedmill_lv3', 'Icon/Building/feedmill', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1006, 1, 1, 1, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Market.', 'Capacity', 'Speed', 'Buildings/bld_market_lv1', 'Icon/Building/market', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1006, 1, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Market.', 'Capacity', 'Speed', 'Buildings/bld_market_lv2', 'Icon/Building/market', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1006, 1, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Market.', 'Capacity', 'Speed', 'Buildings/bld_market_lv3', 'Icon/Building/market', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1007, 1, 1, 1, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Breed House.', 'Capacity', 'Speed', 'Buildings/bld_breedhouse_lv1', 'Icon/Building/breedhouse', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1007, 1, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Breed House.', 'Capacity', 'Speed', 'Buildings/bld_breedhouse_lv2', 'Icon/Building/breedhouse', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1007, 1, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Breed House.', 'Capacity', 'Speed', 'Buildings/bld_breedhouse_lv3', 'Icon/Building/breedhouse', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1008, 1, 1, 1, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Order Board.', 'Capacity', 'Speed', 'Buildings/bld_orderboard_lv1', 'Icon/Building/orderboard', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1008, 1, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Order Board.', 'Capacity', 'Speed', 'Buildings/bld_orderboard_lv2', 'Icon/Building/orderboard', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1008, 1, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Order Board.', 'Capacity', 'Speed', 'Buildings/bld_orderboard_lv3', 'Icon/Building/orderboard', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1009, 1, 1, 1, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Talent Temple.', 'Capacity', 'Speed', 'Buildings/bld_talenttemple_lv1', 'Icon/Building/talenttemple', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1009, 1, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Talent Temple.', 'Capacity', 'Speed', 'Buildings/bld_talenttemple_lv2', 'Icon/Building/talenttemple', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1009, 1, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Talent Temple.', 'Capacity', 'Speed', 'Buildings/bld_talenttemple_lv3', 'Icon/Building/talenttemple', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1010, 1, 1, 1, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Huge Habitat Gate.', 'Capacity', 'Speed', 'Buildings/bld_hugehabitatgate_lv1', 'Icon/Building/hugehabitatgate', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1010, 1, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Huge Habitat Gate.', 'Capacity', 'Speed', 'Buildings/bld_hugehabitatgate_lv2', 'Icon/Building/hugehabitatgate', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1010, 1, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Huge Habitat Gate.', 'Capacity', 'Speed', 'Buildings/bld_hugehabitatgate_lv3', 'Icon/Building/hugehabitatgate', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1011, 1, 1, 1, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Eleme Station.', 'Capacity', 'Speed', 'Buildings/bld_elemestation_lv1', 'Icon/Building/elemestation', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1011, 1, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Eleme Station.', 'Capacity', 'Speed', 'Buildings/bld_elemestation_lv2', 'Icon/Building/elemestation', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1011, 1, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Eleme Station.', 'Capacity', 'Speed', 'Buildings/bld_elemestation_lv3', 'Icon/Building/elemestation', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1011, 2, 1, 2, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Eleme Station.', 'Capacity', 'Speed', 'Buildings/bld_elemestation_lv1', 'Icon/Building/elemestation', '3#5', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1011, 2, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Eleme Station.', 'Capacity', 'Speed', 'Buildings/bld_elemestation_lv2', 'Icon/Building/elemestation', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1011, 2, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Eleme Station.', 'Capacity', 'Speed', 'Buildings/bld_elemestation_lv3', 'Icon/Building/elemestation', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1012, 1, 1, 1, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Clan Hall.', 'Capacity', 'Speed', 'Buildings/bld_clanhall_lv1', 'Icon/Building/clanhall', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1012, 1, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Clan Hall.', 'Capacity', 'Speed', 'Buildings/bld_clanhall_lv2', 'Icon/Building/clanhall', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1012, 1, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Clan Hall.', 'Capacity', 'Speed', 'Buildings/bld_clanhall_lv3', 'Icon/Building/clanhall', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1013, 1, 1, 1, '1#30', '5#5', '1_1_60_1', 0.0, 0.0, '', '', 'Level 1 Flower Bed.', 'Capacity', 'Speed', 'Buildings/bld_flowerbed_lv1', 'Icon/Building/flowerbed', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1013, 2, 1, 1, '1#30', '5#5', '1_1_60_1', 0.0, 0.0, '', '', 'Level 1 Flower Bed.', 'Capacity', 'Speed', 'Buildings/bld_flowerbed_lv1', 'Icon/Building/flowerbed', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1013, 3, 1, 1, '1#30', '5#5', '1_1_60_1', 0.0, 0.0, '', '', 'Level 1 Flower Bed.', 'Capacity', 'Speed', 'Buildings/bld_flowerbed_lv1', 'Icon/Building/flowerbed', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1013, 4, 1, 1, '1#30', '5#5', '1_1_60_1', 0.0, 0.0, '', '', 'Level 1 Flower Bed.', 'Capacity', 'Speed', 'Buildings/bld_flowerbed_lv1', 'Icon/Building/flowerbed', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1013, 5, 1, 1, '1#30', '5#5', '1_1_60_1', 0.0, 0.0, '', '', 'Level 1 Flower Bed.', 'Capacity', 'Speed', 'Buildings/bld_flowerbed_lv1', 'Icon/Building/flowerbed', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1014, 1, 1, 1, '1#50', '5#5', '1_1_60_1', 3.0, 0.0, '', '', 'Level 1 Hatch Cave.', 'Capacity', 'Speed', 'Buildings/bld_hatchcave_lv1', 'Icon/Building/hatchcave', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1014, 1, 2, 1, '1#100', '5#10', '2_1_60_2', 4.0, 0.0, '', '', 'Level 2 Hatch Cave.', 'Capacity', 'Speed', 'Buildings/bld_hatchcave_lv2', 'Icon/Building/hatchcave', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1014, 1, 3, 2, '1#150', '5#15', '3_1_60_3', 5.0, 0.0, '', '', 'Level 3 Hatch Cave.', 'Capacity', 'Speed', 'Buildings/bld_hatchcave_lv3', 'Icon/Building/hatchcave', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1015, 1, 1, 1, '1#50', '5#5', '20_300_10', 3.0, 0.0, '', '', 'Level 1 Dock.', 'Capacity', 'Speed', 'Buildings/bld_dock_lv1', 'Icon/Building/dock', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1015, 1, 2, 1, '1#100', '5#10', '25_300_10', 4.0, 0.0, '', '', 'Level 2 Dock.', 'Capacity', 'Speed', 'Buildings/bld_dock_lv2', 'Icon/Building/dock', '3#10', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1015, 1, 3, 2, '1#150', '5#15', '30_300_10', 5.0, 0.0, '', '', 'Level 3 Dock.', 'Capacity', 'Speed', 'Buildings/bld_dock_lv3', 'Icon/Building/dock', '3#15', 'Unlocks at level 2.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1016, 1, 1, 1, '1#0', '5#5', '1_50_5_10', 0.0, 0.0, '', '', 'Level 1 Old Stump.', 'Capacity', 'Speed', 'Buildings/bld_oldstump_lv1', 'Icon/Building/oldstump', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);
INSERT INTO `buildingEntityUpgrade` VALUES (1017, 1, 1, 1, '1#200', '5#5', '1_1_60_1', 2.0, 0.0, '', '', 'Level 1 Ferris Wheel.', 'Capacity', 'Speed', 'Buildings/bld_ferriswheel_lv1', 'Icon/Building/ferriswheel', '3#5', 'Unlocks at level 1.', '', '', '', '', '', '', '', '', '', '', '', '', 0);

-- buildingPic: BuildingPictureConfigData (Assets/GameScripts/Data/DataMgr.cs)
DROP TABLE IF EXISTS `buildingPic`;
CREATE TABLE `buildingPic` (
  `id` INTEGER NOT NULL,
  `path` TEXT NOT NULL
);
INSERT INTO `buildingPic` VALUES (1, 'Picture/Building/island_view');

-- buyEnergy: BuyEnergyData (Assets/GameScripts/Data/DataMgr.cs)
DROP TABLE IF EXISTS `buyEnergy`;
CREATE TABLE `buyEnergy` (
  `id` INTEGER NOT NULL,
  `cost` TEXT NOT NULL
);
INSERT INTO `buyEnergy` VALUES (1, '3#5');
INSERT INTO `buyEnergy` VALUES (2, '3#10');
INSERT INTO `buyEnergy` VALUES (3, '3#20');

-- lockZone: AreaConfigData (Assets/GameScripts/Data/DataMgr.cs)
DROP TABLE IF EXISTS `lockZone`;
CREATE TABLE `lockZone` (
  `id` INTEGER NOT NULL,
  `island` INTEGER NOT NULL,
  `areaIndex` INTEGER NOT NULL,
  `unlockLevel` INTEGER NOT NULL,
  `cost` TEXT NOT NULL,
  `aheadCost` TEXT NOT NULL
);
INSERT INTO `lockZone` VALUES (101, 1, 1, 1, '1#0', '3#0');
INSERT INTO `lockZone` VALUES (102, 1, 2, 1, '1#100', '3#10');
INSERT INTO `lockZone` VALUES (103, 1, 3, 5, '1#500', '3#30');
INSERT INTO `lockZone` VALUES (201, 2, 1, 1, '1#0', '3#0');
INSERT INTO `lockZone` VALUES (202, 2, 2, 2, '1#200', '3#15');

-- blueprint: BluePrintConfigData (Assets/GameScripts/Data/DataMgr.cs)
DROP TABLE IF EXISTS `blueprint`;
CREATE TABLE `blueprint` (
  `id` INTEGER NOT NULL,
  `sort` INTEGER NOT NULL,
  `type` INTEGER NOT NULL,
  `typeName` TEXT NOT NULL,
  `fitType` INTEGER NOT NULL,
  `prefab` TEXT NOT NULL,
  `animation` TEXT NOT NULL,
  `minLevel` INTEGER NOT NULL,
  `installCost` TEXT NOT NULL,
  `sourceDescription` TEXT NOT NULL,
  `sourceType` INTEGER NOT NULL,
  `scene` TEXT NOT NULL,
  `pieceID` INTEGER NOT NULL,
  `pieceNeeded` INTEGER NOT NULL
);
INSERT INTO `blueprint` VALUES (401, 1, 1, 'Stable', 1, 'Blueprint/bp_cosy_stable', '', 1, '1#50', 'Earned from the clan.', 1, 'Stable', 11401, 3);

-- blueprintPiece: BluePrintPieceData (Assets/GameScripts/Data/DataMgr.cs)
DROP TABLE IF EXISTS `blueprintPiece`;
CREATE TABLE `blueprintPiece` (
  `id` INTEGER NOT NULL,
  `clanRequestUnlockLevel` INTEGER NOT NULL,
  `clanRequestNum` INTEGER NOT NULL,
  `clanRequestReward` TEXT NOT NULL
);
INSERT INTO `blueprintPiece` VALUES (401, 1, 1, '1#20');

-- furniture: InternalDecoCfgData (Assets/UXF/Scripts/Configs/InternalDecoCfgData.cs)
DROP TABLE IF EXISTS `furniture`;
CREATE TABLE `furniture` (
  `id` INTEGER NOT NULL,
  `type` INTEGER NOT NULL,
  `prefab` TEXT NOT NULL,
  `installCost` TEXT NOT NULL,
  `fitType` TEXT NOT NULL
);
INSERT INTO `furniture` VALUES (801, 1, 'Furniture/hay_bed', '1#30', '1');
-- ======================================================================
-- Dinosaurs
-- ======================================================================

-- dinosaur: DinosaurBaseConfigData (Assets/UXF/Scripts/Configs/DinosaurBaseConfigData.cs)
DROP TABLE IF EXISTS `dinosaur`;
CREATE TABLE `dinosaur` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `gender` INTEGER NOT NULL,
  `rarity` INTEGER NOT NULL,
  `maxLevel` INTEGER NOT NULL,
  `description` TEXT NOT NULL,
  `iconAdult` TEXT NOT NULL,
  `iconBaby` TEXT NOT NULL,
  `picture` TEXT NOT NULL,
  `unlockStory` TEXT NOT NULL,
  `emotionIndex` TEXT NOT NULL,
  `roleName` TEXT NOT NULL,
  `tag` TEXT NOT NULL,
  `genus` INTEGER NOT NULL,
  `genusName` TEXT NOT NULL,
  `canBreed` INTEGER NOT NULL,
  `pediaLabel` INTEGER NOT NULL,
  `pediaSort` INTEGER NOT NULL,
  `pediaDescription1` TEXT NOT NULL,
  `pediaDescription2` TEXT NOT NULL,
  `pediaIcon` TEXT NOT NULL,
  `collectionRewards` TEXT NOT NULL,
  `talent` TEXT NOT NULL,
  `talentUnlockLevel` TEXT NOT NULL,
  `hatchPara` TEXT NOT NULL
);
INSERT INTO `dinosaur` VALUES (1001, 'Triceratops', 1, 1, 5, 'A friendly Triceratops.', 'Icon/Dino/1001_adult', 'Icon/Dino/1001_baby', 'Picture/Dino/1001', '', '', '', '4', 1, 'Ceratopsia', 1, 1, 1, 'Triceratops lives on warm islands.', 'Triceratops loves fresh feed.', 'Icon/Pedia/1001', '3#5', '4_1', '1_3', '3_3_3');
INSERT INTO `dinosaur` VALUES (1002, 'Stegosaurus', 0, 1, 5, 'A friendly Stegosaurus.', 'Icon/Dino/1002_adult', 'Icon/Dino/1002_baby', 'Picture/Dino/1002', '', '', '', '4', 1, 'Ceratopsia', 1, 1, 2, 'Stegosaurus lives on warm islands.', 'Stegosaurus loves fresh feed.', 'Icon/Pedia/1002', '3#5', '4_1', '1_3', '5_5_5');
INSERT INTO `dinosaur` VALUES (1003, 'Velociraptor', 1, 2, 5, 'A friendly Velociraptor.', 'Icon/Dino/1003_adult', 'Icon/Dino/1003_baby', 'Picture/Dino/1003', '', '', '', '5', 2, 'Raptors', 1, 2, 3, 'Velociraptor lives on warm islands.', 'Velociraptor loves fresh feed.', 'Icon/Pedia/1003', '3#5', '5_1', '1_3', '7_3_5');
INSERT INTO `dinosaur` VALUES (1004, 'Brontosaurus', 0, 2, 5, 'A friendly Brontosaurus.', 'Icon/Dino/1004_adult', 'Icon/Dino/1004_baby', 'Picture/Dino/1004', '', '', '', '6', 2, 'Raptors', 1, 2, 4, 'Brontosaurus lives on warm islands.', 'Brontosaurus loves fresh feed.', 'Icon/Pedia/1004', '3#5', '6_1', '1_3', '3_7_5');
INSERT INTO `dinosaur` VALUES (1021, 'Parasaurolophus', 1, 2, 15, 'A friendly Parasaurolophus.', 'Icon/Dino/1021_adult', 'Icon/Dino/1021_baby', 'Picture/Dino/1021', '', '', '', '4', 1, 'Ceratopsia', 0, 1, 0, 'Parasaurolophus lives on warm islands.', 'Parasaurolophus loves fresh feed.', 'Icon/Pedia/1021', '3#5', '4_1', '1_3', '3_3_3');
INSERT INTO `dinosaur` VALUES (1022, 'Ankylosaurus', 0, 2, 15, 'A friendly Ankylosaurus.', 'Icon/Dino/1022_adult', 'Icon/Dino/1022_baby', 'Picture/Dino/1022', '', '', '', '4', 1, 'Ceratopsia', 0, 1, 0, 'Ankylosaurus lives on warm islands.', 'Ankylosaurus loves fresh feed.', 'Icon/Pedia/1022', '3#5', '4_1', '1_3', '3_3_3');
INSERT INTO `dinosaur` VALUES (1023, 'Spinosaurus', 1, 2, 15, 'A friendly Spinosaurus.', 'Icon/Dino/1023_adult', 'Icon/Dino/1023_baby', 'Picture/Dino/1023', '', '', '', '5', 2, 'Raptors', 0, 2, 0, 'Spinosaurus lives on warm islands.', 'Spinosaurus loves fresh feed.', 'Icon/Pedia/1023', '3#5', '5_1', '1_3', '3_3_3');

-- dinosaurLevel: DinosaurUpgradeData (Assets/UXF/Scripts/Configs/DinosaurUpgradeData.cs)
DROP TABLE IF EXISTS `dinosaurLevel`;
CREATE TABLE `dinosaurLevel` (
  `dinosaurId` INTEGER NOT NULL,
  `level` INTEGER NOT NULL,
  `avatar` INTEGER NOT NULL,
  `xpToUpgrade` INTEGER NOT NULL,
  `sellPrice` TEXT NOT NULL,
  `produceBubbleMinute` REAL NOT NULL,
  `speed` REAL NOT NULL,
  `rotatingBlend` INTEGER NOT NULL,
  `boostSpeed` REAL NOT NULL,
  `strength` INTEGER NOT NULL,
  `boostDistance` INTEGER NOT NULL,
  `maxBoost` INTEGER NOT NULL,
  `boostRestoreRateStill` INTEGER NOT NULL,
  `boostRestoreRateMove` INTEGER NOT NULL,
  `maxStamina` INTEGER NOT NULL,
  `bubbleRadius` INTEGER NOT NULL,
  `influenceIce` REAL NOT NULL,
  `influenceSlow` REAL NOT NULL,
  `influenceWind` REAL NOT NULL,
  `reviveStamina` INTEGER NOT NULL,
  `iceInd` INTEGER NOT NULL,
  `windInd` INTEGER NOT NULL,
  `load` INTEGER NOT NULL,
  `foliageInteract` TEXT NOT NULL,
  `specialDashLastTime` REAL NOT NULL,
  `specialDashAttack` INTEGER NOT NULL,
  `commonAttack` INTEGER NOT NULL,
  `qteCD` REAL NOT NULL
);
INSERT INTO `dinosaurLevel` VALUES (1001, 1, 10010, 20, '1#50', 2.0, 5.5, 360, 13.0, 10, 6, 100, 10, 5, 110, 2, 1.0, 1.0, 1.0, 50, 1, 1, 12, '1_1_1', 2.0, 30, 12, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1001, 2, 10011, 40, '1#100', 3.0, 6.0, 360, 14.0, 20, 6, 100, 10, 5, 120, 2, 1.0, 1.0, 1.0, 50, 1, 1, 14, '1_1_1', 2.0, 30, 14, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1001, 3, 10011, 60, '1#150', 4.0, 6.5, 360, 15.0, 30, 6, 100, 10, 5, 130, 2, 1.0, 1.0, 1.0, 50, 1, 1, 16, '1_1_1', 2.0, 30, 16, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1001, 4, 10011, 80, '1#200', 5.0, 7.0, 360, 16.0, 40, 6, 100, 10, 5, 140, 2, 1.0, 1.0, 1.0, 50, 1, 1, 18, '1_1_1', 2.0, 30, 18, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1001, 5, 10011, 100, '1#250', 6.0, 7.5, 360, 17.0, 50, 6, 100, 10, 5, 150, 2, 1.0, 1.0, 1.0, 50, 1, 1, 20, '1_1_1', 2.0, 30, 20, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1002, 1, 10020, 20, '1#50', 2.0, 5.5, 360, 13.0, 10, 6, 100, 10, 5, 110, 2, 1.0, 1.0, 1.0, 50, 1, 1, 12, '1_1_1', 2.0, 30, 12, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1002, 2, 10021, 40, '1#100', 3.0, 6.0, 360, 14.0, 20, 6, 100, 10, 5, 120, 2, 1.0, 1.0, 1.0, 50, 1, 1, 14, '1_1_1', 2.0, 30, 14, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1002, 3, 10021, 60, '1#150', 4.0, 6.5, 360, 15.0, 30, 6, 100, 10, 5, 130, 2, 1.0, 1.0, 1.0, 50, 1, 1, 16, '1_1_1', 2.0, 30, 16, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1002, 4, 10021, 80, '1#200', 5.0, 7.0, 360, 16.0, 40, 6, 100, 10, 5, 140, 2, 1.0, 1.0, 1.0, 50, 1, 1, 18, '1_1_1', 2.0, 30, 18, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1002, 5, 10021, 100, '1#250', 6.0, 7.5, 360, 17.0, 50, 6, 100, 10, 5, 150, 2, 1.0, 1.0, 1.0, 50, 1, 1, 20, '1_1_1', 2.0, 30, 20, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1003, 1, 10030, 20, '1#50', 2.0, 5.5, 360, 13.0, 10, 6, 100, 10, 5, 110, 2, 1.0, 1.0, 1.0, 50, 1, 1, 12, '1_1_1', 2.0, 30, 12, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1003, 2, 10031, 40, '1#100', 3.0, 6.0, 360, 14.0, 20, 6, 100, 10, 5, 120, 2, 1.0, 1.0, 1.0, 50, 1, 1, 14, '1_1_1', 2.0, 30, 14, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1003, 3, 10031, 60, '1#150', 4.0, 6.5, 360, 15.0, 30, 6, 100, 10, 5, 130, 2, 1.0, 1.0, 1.0, 50, 1, 1, 16, '1_1_1', 2.0, 30, 16, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1003, 4, 10031, 80, '1#200', 5.0, 7.0, 360, 16.0, 40, 6, 100, 10, 5, 140, 2, 1.0, 1.0, 1.0, 50, 1, 1, 18, '1_1_1', 2.0, 30, 18, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1003, 5, 10031, 100, '1#250', 6.0, 7.5, 360, 17.0, 50, 6, 100, 10, 5, 150, 2, 1.0, 1.0, 1.0, 50, 1, 1, 20, '1_1_1', 2.0, 30, 20, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1004, 1, 10040, 20, '1#50', 2.0, 5.5, 360, 13.0, 10, 6, 100, 10, 5, 110, 2, 1.0, 1.0, 1.0, 50, 1, 1, 12, '1_1_1', 2.0, 30, 12, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1004, 2, 10041, 40, '1#100', 3.0, 6.0, 360, 14.0, 20, 6, 100, 10, 5, 120, 2, 1.0, 1.0, 1.0, 50, 1, 1, 14, '1_1_1', 2.0, 30, 14, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1004, 3, 10041, 60, '1#150', 4.0, 6.5, 360, 15.0, 30, 6, 100, 10, 5, 130, 2, 1.0, 1.0, 1.0, 50, 1, 1, 16, '1_1_1', 2.0, 30, 16, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1004, 4, 10041, 80, '1#200', 5.0, 7.0, 360, 16.0, 40, 6, 100, 10, 5, 140, 2, 1.0, 1.0, 1.0, 50, 1, 1, 18, '1_1_1', 2.0, 30, 18, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1004, 5, 10041, 100, '1#250', 6.0, 7.5, 360, 17.0, 50, 6, 100, 10, 5, 150, 2, 1.0, 1.0, 1.0, 50, 1, 1, 20, '1_1_1', 2.0, 30, 20, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1021, 10, 10211, 200, '1#500', 8.0, 9.0, 360, 20.0, 100, 6, 100, 10, 5, 200, 2, 1.0, 1.0, 1.0, 50, 1, 1, 30, '1_1_1', 2.0, 30, 30, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1022, 10, 10221, 200, '1#500', 8.0, 9.0, 360, 20.0, 100, 6, 100, 10, 5, 200, 2, 1.0, 1.0, 1.0, 50, 1, 1, 30, '1_1_1', 2.0, 30, 30, 10.0);
INSERT INTO `dinosaurLevel` VALUES (1023, 10, 10231, 200, '1#500', 8.0, 9.0, 360, 20.0, 100, 6, 100, 10, 5, 200, 2, 1.0, 1.0, 1.0, 50, 1, 1, 30, '1_1_1', 2.0, 30, 30, 10.0);

-- dinosaurAvatar: DinosaurAvatarData (Assets/UXF/Scripts/Configs/DinosaurAvatarData.cs)
DROP TABLE IF EXISTS `dinosaurAvatar`;
CREATE TABLE `dinosaurAvatar` (
  `id` INTEGER NOT NULL,
  `modelHome` TEXT NOT NULL,
  `modelOut` TEXT NOT NULL,
  `hugeHabitatModel` TEXT NOT NULL,
  `qteModel` TEXT NOT NULL,
  `colMain` TEXT NOT NULL,
  `colA` TEXT NOT NULL,
  `colB` TEXT NOT NULL,
  `colHl` TEXT NOT NULL,
  `colDecalA` TEXT NOT NULL,
  `texDecalA` TEXT NOT NULL,
  `colDecalB` TEXT NOT NULL,
  `texDecalB` TEXT NOT NULL,
  `effCol` TEXT NOT NULL,
  `effTex` TEXT NOT NULL,
  `effMask` TEXT NOT NULL,
  `effWaveCoe` REAL NOT NULL,
  `effWaveSpd` REAL NOT NULL,
  `effTiling` TEXT NOT NULL,
  `effFlow` TEXT NOT NULL,
  `acc0` TEXT NOT NULL,
  `acc1` TEXT NOT NULL,
  `acc2` TEXT NOT NULL,
  `acc3` TEXT NOT NULL,
  `acc4` TEXT NOT NULL,
  `acc5` TEXT NOT NULL,
  `acc6` TEXT NOT NULL,
  `acc7` TEXT NOT NULL,
  `acc8` TEXT NOT NULL,
  `acc9` TEXT NOT NULL,
  `acc10` TEXT NOT NULL,
  `acc11` TEXT NOT NULL,
  `acc12` TEXT NOT NULL,
  `acc13` TEXT NOT NULL,
  `acc14` TEXT NOT NULL,
  `acc15` TEXT NOT NULL
);
INSERT INTO `dinosaurAvatar` VALUES (10010, 'Dino/Home/dino_1001_baby', 'Dino/Out/dino_1001_baby', 'Dino/Habitat/dino_1001_baby', 'Dino/Qte/dino_1001_baby', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10011, 'Dino/Home/dino_1001_adult', 'Dino/Out/dino_1001_adult', 'Dino/Habitat/dino_1001_adult', 'Dino/Qte/dino_1001_adult', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10020, 'Dino/Home/dino_1002_baby', 'Dino/Out/dino_1002_baby', 'Dino/Habitat/dino_1002_baby', 'Dino/Qte/dino_1002_baby', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10021, 'Dino/Home/dino_1002_adult', 'Dino/Out/dino_1002_adult', 'Dino/Habitat/dino_1002_adult', 'Dino/Qte/dino_1002_adult', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10030, 'Dino/Home/dino_1003_baby', 'Dino/Out/dino_1003_baby', 'Dino/Habitat/dino_1003_baby', 'Dino/Qte/dino_1003_baby', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10031, 'Dino/Home/dino_1003_adult', 'Dino/Out/dino_1003_adult', 'Dino/Habitat/dino_1003_adult', 'Dino/Qte/dino_1003_adult', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10040, 'Dino/Home/dino_1004_baby', 'Dino/Out/dino_1004_baby', 'Dino/Habitat/dino_1004_baby', 'Dino/Qte/dino_1004_baby', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10041, 'Dino/Home/dino_1004_adult', 'Dino/Out/dino_1004_adult', 'Dino/Habitat/dino_1004_adult', 'Dino/Qte/dino_1004_adult', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10211, 'Dino/Home/dino_1021_adult', 'Dino/Out/dino_1021_adult', 'Dino/Habitat/dino_1021_adult', 'Dino/Qte/dino_1021_adult', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10221, 'Dino/Home/dino_1022_adult', 'Dino/Out/dino_1022_adult', 'Dino/Habitat/dino_1022_adult', 'Dino/Qte/dino_1022_adult', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');
INSERT INTO `dinosaurAvatar` VALUES (10231, 'Dino/Home/dino_1023_adult', 'Dino/Out/dino_1023_adult', 'Dino/Habitat/dino_1023_adult', 'Dino/Qte/dino_1023_adult', '#C8A064FF', '#8C643CFF', '#503C28FF', '#FFFFFFFF', '#000000FF', '', '#000000FF', '', '#FFFFFFFF', '', '', 0.0, 0.0, '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '', '');

-- dinosaurMood: DinoMoodConfigData (Assets/UXF/Scripts/Configs/DinoMoodConfigData.cs)
DROP TABLE IF EXISTS `dinosaurMood`;
CREATE TABLE `dinosaurMood` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `active` INTEGER NOT NULL,
  `crystalMultiplier` REAL NOT NULL,
  `interruptActivity` INTEGER NOT NULL
);
INSERT INTO `dinosaurMood` VALUES (1001, 'Happy', 'Icon/Mood/1001', 1, 1.5, 0);
INSERT INTO `dinosaurMood` VALUES (2001, 'Normal', 'Icon/Mood/2001', 1, 1.0, 0);
INSERT INTO `dinosaurMood` VALUES (3001, 'Tired', 'Icon/Mood/3001', 1, 0.8, 1);
INSERT INTO `dinosaurMood` VALUES (3002, 'Hurt', 'Icon/Mood/3002', 1, 0.5, 1);
INSERT INTO `dinosaurMood` VALUES (3003, 'Weak', 'Icon/Mood/3003', 1, 0.5, 1);
INSERT INTO `dinosaurMood` VALUES (3004, 'Bored', 'Icon/Mood/3004', 1, 0.8, 0);
INSERT INTO `dinosaurMood` VALUES (3005, 'Cold', 'Icon/Mood/3005', 1, 0.7, 1);
INSERT INTO `dinosaurMood` VALUES (3006, 'Stomachache', 'Icon/Mood/3006', 1, 0.6, 1);

-- dinosaurBreeding: BreedingConfigData (Assets/GameScripts/Data/DataMgr.cs)
DROP TABLE IF EXISTS `dinosaurBreeding`;
CREATE TABLE `dinosaurBreeding` (
  `maleId` INTEGER NOT NULL,
  `femaleId` INTEGER NOT NULL,
  `duration` INTEGER NOT NULL,
  `cost` TEXT NOT NULL,
  `eggId` INTEGER NOT NULL,
  `reward` TEXT NOT NULL
);
INSERT INTO `dinosaurBreeding` VALUES (1001, 1002, 5, '1#50', 3301, '5#10');
INSERT INTO `dinosaurBreeding` VALUES (1003, 1004, 8, '1#80', 3301, '5#15');
INSERT INTO `dinosaurBreeding` VALUES (1001, 1004, 6, '1#60', 3301, '5#10');
INSERT INTO `dinosaurBreeding` VALUES (1003, 1002, 6, '1#60', 3301, '5#10');

-- dinosaurEgg: EggConfigData (Assets/UXF/Scripts/Configs/EggConfigData.cs)
DROP TABLE IF EXISTS `dinosaurEgg`;
CREATE TABLE `dinosaurEgg` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `rewardEggShell` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `prefab` TEXT NOT NULL,
  `prefabBreak` TEXT NOT NULL,
  `allChildren` TEXT NOT NULL,
  `marketShow` INTEGER NOT NULL,
  `eggDescription` TEXT NOT NULL,
  `hatchTime` INTEGER NOT NULL,
  `hatchCD` INTEGER NOT NULL,
  `unlockStory` TEXT NOT NULL,
  `emotionIndex` TEXT NOT NULL,
  `roleName` TEXT NOT NULL
);
INSERT INTO `dinosaurEgg` VALUES (301, 'Jungle Egg', 'Icon/Egg/shell_jungle', 'Icon/Egg/egg_jungle', 'Egg/egg_jungle', 'Egg/Jungle/BreedingEgg', '1001_1002_1003_1004', 1, 'It is warm to the touch.', 10, 5, '', '', '');

-- dinosaurHatchResource: HatchEggResourceCfgData (Assets/UXF/Scripts/Configs/HatchEggResourceCfgData.cs)
DROP TABLE IF EXISTS `dinosaurHatchResource`;
CREATE TABLE `dinosaurHatchResource` (
  `id` INTEGER NOT NULL,
  `effectType` INTEGER NOT NULL,
  `effectNum` REAL NOT NULL,
  `maxNum` INTEGER NOT NULL,
  `Quality` INTEGER NOT NULL
);
INSERT INTO `dinosaurHatchResource` VALUES (701, 1, 1.0, 10, 1);
INSERT INTO `dinosaurHatchResource` VALUES (702, 2, 1.0, 10, 1);
INSERT INTO `dinosaurHatchResource` VALUES (703, 3, 1.0, 10, 1);
INSERT INTO `dinosaurHatchResource` VALUES (704, 1, -1.0, 10, 1);
INSERT INTO `dinosaurHatchResource` VALUES (705, 2, -1.0, 10, 1);
INSERT INTO `dinosaurHatchResource` VALUES (706, 3, -1.0, 10, 1);

-- dinosaurGuardBuilding: DinoGuardBuildingConfigData (Assets/UXF/Scripts/Configs/DinoGuardBuildingConfigData.cs)
DROP TABLE IF EXISTS `dinosaurGuardBuilding`;
CREATE TABLE `dinosaurGuardBuilding` (
  `dinoID` INTEGER NOT NULL,
  `guardBuildingID` TEXT NOT NULL,
  `guardBuildingDinoPrefab` TEXT NOT NULL
);
INSERT INTO `dinosaurGuardBuilding` VALUES (1001, '1004_1005', 'Dino/Guard/dino_1001_guard');
INSERT INTO `dinosaurGuardBuilding` VALUES (1003, '1004_1005', 'Dino/Guard/dino_1003_guard');

-- dinoDream: DinoDreamConfigData (Assets/UXF/Scripts/Configs/DinoDreamConfigData.cs)
DROP TABLE IF EXISTS `dinoDream`;
CREATE TABLE `dinoDream` (
  `id` INTEGER NOT NULL,
  `triggerDinoID` INTEGER NOT NULL,
  `triggerDinoLevel` INTEGER NOT NULL,
  `dreamDinoID` INTEGER NOT NULL,
  `dreamDinoLevel` INTEGER NOT NULL,
  `playerXP` INTEGER NOT NULL,
  `dinoXP` INTEGER NOT NULL,
  `world` INTEGER NOT NULL,
  `worldIndex` INTEGER NOT NULL,
  `storyID` INTEGER NOT NULL
);
INSERT INTO `dinoDream` VALUES (1, 1003, 3, 1003, 3, 10, 10, 1, 1, 1101);

-- dinopediaReward: DinoPediaRewardConfigData (Assets/UXF/Scripts/Configs/DinoPediaCfgData.cs)
DROP TABLE IF EXISTS `dinopediaReward`;
CREATE TABLE `dinopediaReward` (
  `genus` INTEGER NOT NULL,
  `reward` TEXT NOT NULL
);
INSERT INTO `dinopediaReward` VALUES (1, '3#10');
INSERT INTO `dinopediaReward` VALUES (2, '3#10');

-- activityTalkingDino: TalkingDinoConfigData (Assets/UXF/Scripts/Configs/TalkingDinoData.cs)
DROP TABLE IF EXISTS `activityTalkingDino`;
CREATE TABLE `activityTalkingDino` (
  `id` INTEGER NOT NULL,
  `dinoLevelMin` INTEGER NOT NULL,
  `dinoLevelMax` INTEGER NOT NULL,
  `playerLevelMin` INTEGER NOT NULL,
  `playerLevelMax` INTEGER NOT NULL,
  `weight` INTEGER NOT NULL,
  `dinoID` INTEGER NOT NULL,
  `text` TEXT NOT NULL,
  `answer1` TEXT NOT NULL,
  `answer2` TEXT NOT NULL,
  `answer3` TEXT NOT NULL,
  `react1` TEXT NOT NULL,
  `react2` TEXT NOT NULL,
  `react3` TEXT NOT NULL,
  `mood` INTEGER NOT NULL
);
INSERT INTO `activityTalkingDino` VALUES (1, 1, 5, 1, 40, 10, 0, 'Hello! Did you sleep well?', 'Yes, thank you.', 'Not really.', 'What about you?', 'Great!', 'Oh no...', 'I slept like a rock!', 1001);
INSERT INTO `activityTalkingDino` VALUES (2, 1, 5, 1, 40, 10, 0, 'Nice weather today, right?', 'Lovely.', 'Too hot.', 'I like rain.', 'Let us play outside!', 'Let us find some shade.', 'Splash!', 1001);

-- activityFastFood: FastFoodConfigData (Assets/UXF/Scripts/Configs/FastFood2Data.cs)
DROP TABLE IF EXISTS `activityFastFood`;
CREATE TABLE `activityFastFood` (
  `minPlayerLevel` INTEGER NOT NULL,
  `probabilityCombo1` INTEGER NOT NULL,
  `probabilityCombo2` INTEGER NOT NULL,
  `probabilityCombo3` INTEGER NOT NULL,
  `xpForDino` INTEGER NOT NULL,
  `xpForPlayer` INTEGER NOT NULL,
  `xpFailureDino` INTEGER NOT NULL,
  `xpFailurePlayer` INTEGER NOT NULL
);
INSERT INTO `activityFastFood` VALUES (1, 50, 30, 20, 5, 2, 1, 1);

-- activityRoaming: FreeRoamingConfigData (Assets/UXF/Scripts/Configs/FreeRoamingConfigData.cs)
DROP TABLE IF EXISTS `activityRoaming`;
CREATE TABLE `activityRoaming` (
  `playerLevel` INTEGER NOT NULL,
  `totalTime` INTEGER NOT NULL,
  `intervalMin` INTEGER NOT NULL,
  `intervalMax` INTEGER NOT NULL,
  `rewardID` INTEGER NOT NULL,
  `rewardNumberMin` INTEGER NOT NULL,
  `rewardNumberMax` INTEGER NOT NULL
);
INSERT INTO `activityRoaming` VALUES (1, 30, 5, 10, 2, 1, 3);

-- roamingAnimation: RoamingAnimConfigData (Assets/UXF/Scripts/Configs/RoamingAnimConfigData.cs)
DROP TABLE IF EXISTS `roamingAnimation`;
CREATE TABLE `roamingAnimation` (
  `genus` INTEGER NOT NULL,
  `island` INTEGER NOT NULL,
  `roamingAnimation` TEXT NOT NULL
);
INSERT INTO `roamingAnimation` VALUES (1, 1, 'Anim/roam_ceratopsia');
INSERT INTO `roamingAnimation` VALUES (2, 1, 'Anim/roam_raptors');
-- ======================================================================
-- Talent stones
-- ======================================================================

-- talentStone: TalentStoneConfigData (Assets/UXF/Scripts/Configs/TalentStoneConfigData.cs)
DROP TABLE IF EXISTS `talentStone`;
CREATE TABLE `talentStone` (
  `id` INTEGER NOT NULL,
  `group` INTEGER NOT NULL,
  `level` INTEGER NOT NULL,
  `rarity` INTEGER NOT NULL,
  `upgradeCostPower` INTEGER NOT NULL,
  `power` INTEGER NOT NULL,
  `prefab` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `name` TEXT NOT NULL,
  `effectID` TEXT NOT NULL,
  `description` TEXT NOT NULL,
  `highlight` TEXT NOT NULL,
  `adventureShow` INTEGER NOT NULL,
  `nextLevelID` INTEGER NOT NULL,
  `tag` INTEGER NOT NULL
);
INSERT INTO `talentStone` VALUES (501, 1, 1, 1, 10, 0, 'Stone/stone_swift', 'Icon/Stone/swift', 'Swift Stone', '1', 'Your dinosaur runs faster.', '0', 1, 502, 4);
INSERT INTO `talentStone` VALUES (502, 1, 2, 1, 20, 0, 'Stone/stone_swift', 'Icon/Stone/swift', 'Swift Stone II', '1_2', 'Your dinosaur runs faster and longer.', '0_1', 1, 0, 4);
INSERT INTO `talentStone` VALUES (511, 2, 1, 1, 10, 0, 'Stone/stone_farmer', 'Icon/Stone/farmer', 'Farmer Stone', '3', 'Fields the dinosaur guards hold more.', '0', 0, 0, 5);
INSERT INTO `talentStone` VALUES (512, 2, 1, 1, 10, 0, 'Stone/stone_miller', 'Icon/Stone/miller', 'Miller Stone', '6', 'Feed mills the dinosaur guards hold more.', '0', 0, 0, 5);

-- talentStoneEffect: TalentEffectConfigData (Assets/UXF/Scripts/Configs/TalentEffectConfigData.cs)
DROP TABLE IF EXISTS `talentStoneEffect`;
CREATE TABLE `talentStoneEffect` (
  `id` INTEGER NOT NULL,
  `effectTypeName` TEXT NOT NULL,
  `effectType` INTEGER NOT NULL,
  `effectPara` TEXT NOT NULL
);
INSERT INTO `talentStoneEffect` VALUES (1, 'Speed Up', 8, '5');
INSERT INTO `talentStoneEffect` VALUES (2, 'Stamina Up', 11, '10');
INSERT INTO `talentStoneEffect` VALUES (3, 'Field Capacity Up', 2, '1004_20');
INSERT INTO `talentStoneEffect` VALUES (6, 'Feed Mill Capacity Up', 2, '1005_20');
INSERT INTO `talentStoneEffect` VALUES (4, 'Breeding Time Down', 29, '-0.1');
INSERT INTO `talentStoneEffect` VALUES (5, 'Map Bubble Up', 22, '0.1');

-- talentStoneEffectType: TalentEffectTypeConfigData (Assets/UXF/Scripts/Configs/TalentEffectTypeConfigData.cs)
DROP TABLE IF EXISTS `talentStoneEffectType`;
CREATE TABLE `talentStoneEffectType` (
  `id` INTEGER NOT NULL,
  `overlayClient` INTEGER NOT NULL
);
INSERT INTO `talentStoneEffectType` VALUES (1, 0);
INSERT INTO `talentStoneEffectType` VALUES (2, 0);
INSERT INTO `talentStoneEffectType` VALUES (3, 0);
INSERT INTO `talentStoneEffectType` VALUES (4, 0);
INSERT INTO `talentStoneEffectType` VALUES (5, 1);
INSERT INTO `talentStoneEffectType` VALUES (6, 1);
INSERT INTO `talentStoneEffectType` VALUES (7, 1);
INSERT INTO `talentStoneEffectType` VALUES (8, 1);
INSERT INTO `talentStoneEffectType` VALUES (9, 1);
INSERT INTO `talentStoneEffectType` VALUES (10, 1);
INSERT INTO `talentStoneEffectType` VALUES (11, 1);
INSERT INTO `talentStoneEffectType` VALUES (12, 1);
INSERT INTO `talentStoneEffectType` VALUES (13, 1);
INSERT INTO `talentStoneEffectType` VALUES (14, 1);
INSERT INTO `talentStoneEffectType` VALUES (15, 1);
INSERT INTO `talentStoneEffectType` VALUES (16, 1);
INSERT INTO `talentStoneEffectType` VALUES (17, 1);
INSERT INTO `talentStoneEffectType` VALUES (18, 1);
INSERT INTO `talentStoneEffectType` VALUES (19, 1);
INSERT INTO `talentStoneEffectType` VALUES (20, 1);
INSERT INTO `talentStoneEffectType` VALUES (21, 1);
INSERT INTO `talentStoneEffectType` VALUES (22, 1);
INSERT INTO `talentStoneEffectType` VALUES (23, 1);
INSERT INTO `talentStoneEffectType` VALUES (24, 1);
INSERT INTO `talentStoneEffectType` VALUES (25, 1);
INSERT INTO `talentStoneEffectType` VALUES (26, 1);
INSERT INTO `talentStoneEffectType` VALUES (27, 1);
INSERT INTO `talentStoneEffectType` VALUES (28, 1);
INSERT INTO `talentStoneEffectType` VALUES (29, 1);

-- talentStoneGroup: TalentStoneGroupCfgData (Assets/UXF/Scripts/Configs/TalentStoneGroupData.cs)
DROP TABLE IF EXISTS `talentStoneGroup`;
CREATE TABLE `talentStoneGroup` (
  `id` INTEGER NOT NULL,
  `effectID2` INTEGER NOT NULL,
  `minLevel2` INTEGER NOT NULL,
  `description2` TEXT NOT NULL,
  `effectID3` INTEGER NOT NULL,
  `minLevel3` INTEGER NOT NULL,
  `description3` TEXT NOT NULL
);
INSERT INTO `talentStoneGroup` VALUES (1, 5, 2, 'Two swift stones: more bubbles.', 4, 3, 'Three swift stones: faster breeding.');
INSERT INTO `talentStoneGroup` VALUES (2, 2, 2, 'Two farmer stones: more stamina.', 5, 3, 'Three farmer stones: more bubbles.');

-- talentStoneUnidentified: TalentStoneUnidentifiedCfgData (Assets/UXF/Scripts/Configs/TalentStoneUnidentifiedData.cs)
DROP TABLE IF EXISTS `talentStoneUnidentified`;
CREATE TABLE `talentStoneUnidentified` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `prefab` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `authenticateCost` TEXT NOT NULL,
  `lootID` INTEGER NOT NULL
);
INSERT INTO `talentStoneUnidentified` VALUES (601, 'Rough Stone', 'Stone/stone_rough', 'Icon/Stone/rough', '1#100', 900);
-- ======================================================================
-- Player progress, quests, daily missions, achievements
-- ======================================================================

-- playerLevel: UserLevelUpConfigData (Assets/UXF/Scripts/Configs/UserLevelUpConfigData.cs)
DROP TABLE IF EXISTS `playerLevel`;
CREATE TABLE `playerLevel` (
  `level` INTEGER NOT NULL,
  `xpToUpgrade` INTEGER NOT NULL,
  `rewards` TEXT NOT NULL,
  `energyReward` INTEGER NOT NULL,
  `unlockMap` TEXT NOT NULL
);
INSERT INTO `playerLevel` VALUES (1, 20, '1#100_3#2', 5, '1_0_0_0_0');
INSERT INTO `playerLevel` VALUES (2, 40, '1#200_3#2', 5, '2_0_0_0_0');
INSERT INTO `playerLevel` VALUES (3, 60, '1#300_3#2', 5, '2_1_0_0_0');
INSERT INTO `playerLevel` VALUES (4, 80, '1#400_3#2', 5, '2_1_0_0_0');
INSERT INTO `playerLevel` VALUES (5, 100, '1#500_3#2', 5, '2_1_0_0_0');
INSERT INTO `playerLevel` VALUES (6, 120, '1#600_3#2', 5, '2_1_0_0_0');
INSERT INTO `playerLevel` VALUES (7, 140, '1#700_3#2', 5, '2_1_0_0_0');
INSERT INTO `playerLevel` VALUES (8, 160, '1#800_3#2', 5, '2_1_0_0_0');
INSERT INTO `playerLevel` VALUES (9, 180, '1#900_3#2', 5, '2_1_0_0_0');
INSERT INTO `playerLevel` VALUES (10, 200, '1#1000_3#2', 5, '2_1_0_0_0');

-- levelUpCard: PlayerLevelupCardData (Assets/UXF/Scripts/Configs/PlayerLevelupCardData.cs)
DROP TABLE IF EXISTS `levelUpCard`;
CREATE TABLE `levelUpCard` (
  `level` INTEGER NOT NULL,
  `order` INTEGER NOT NULL,
  `cardType` INTEGER NOT NULL,
  `title` TEXT NOT NULL,
  `name` TEXT NOT NULL,
  `desc` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `tipIcon` TEXT NOT NULL,
  `background` TEXT NOT NULL,
  `titleColor` TEXT NOT NULL,
  `contentColor` TEXT NOT NULL
);
INSERT INTO `levelUpCard` VALUES (1, 1, 1, 'New building', 'Stable', 'You can build another stable.', 'Icon/Building/stable', 'Icon/Tip/new', 'UI/Card/bg_building', '255_255_255', '60_40_20');
INSERT INTO `levelUpCard` VALUES (2, 1, 1, 'New field', 'Field', 'You can plant another field.', 'Icon/Building/field', 'Icon/Tip/new', 'UI/Card/bg_building', '255_255_255', '60_40_20');

-- questList: QuestConfigData (Assets/UXF/Scripts/Configs/QuestConfigData.cs)
DROP TABLE IF EXISTS `questList`;
CREATE TABLE `questList` (
  `id` INTEGER NOT NULL,
  `classType` INTEGER NOT NULL,
  `title` TEXT NOT NULL,
  `description` TEXT NOT NULL,
  `catigoryId` INTEGER NOT NULL,
  `typeId` INTEGER NOT NULL,
  `num` INTEGER NOT NULL,
  `minLevel` INTEGER NOT NULL,
  `targetType` INTEGER NOT NULL,
  `targetLevel` INTEGER NOT NULL,
  `reward` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `showIcon` TEXT NOT NULL,
  `guideType` INTEGER NOT NULL,
  `guidePara` TEXT NOT NULL,
  `guideBuildingID` INTEGER NOT NULL,
  `guideBuildingIndex` INTEGER NOT NULL
);
INSERT INTO `questList` VALUES (1, 1, 'Fresh harvest', 'Have 5 Wheat in storage.', 1017, 1001, 5, 1, 2101, 0, '1#100_5#10', 'Icon/Resource/wheat', 'Icon/Resource/wheat', 2, '', 1004, 1);
INSERT INTO `questList` VALUES (2, 1, 'A new home', 'Own 5 stables.', 1007, 1001, 5, 1, 1003, 1, '1#150_5#15', 'Icon/Building/stable', 'Icon/Building/stable', 2, '', 1003, 5);
INSERT INTO `questList` VALUES (101, 1, 'Dino friends', 'Own 4 dinosaurs.', 1010, 1002, 4, 1, -1, 1, '3#5_5#10', 'Icon/Dino/1001_adult', 'Icon/Dino/1001_adult', 0, '', 0, 0);
INSERT INTO `questList` VALUES (201, 2, 'Harvest', 'Harvest a field once.', 2008, 1002, 1, 1, -1, 0, '1#50', 'Icon/Resource/wheat', 'Icon/Resource/wheat', 0, '', 0, 0);
INSERT INTO `questList` VALUES (202, 2, 'Play time', 'Do one activity with a dinosaur.', 2014, 1002, 1, 1, -1, 0, '2#20', 'Icon/Mood/1001', 'Icon/Mood/1001', 0, '', 0, 0);
INSERT INTO `questList` VALUES (203, 2, 'New life', 'Finish breeding once.', 2004, 1002, 1, 1, -1, 0, '3#2', 'Icon/Egg/egg_jungle', 'Icon/Egg/egg_jungle', 0, '', 0, 0);

-- dailyRewardExtra: DailyMissionRewardCfgData (Assets/UXF/Scripts/Configs/DailyMissionRewardCfgData.cs)
DROP TABLE IF EXISTS `dailyRewardExtra`;
CREATE TABLE `dailyRewardExtra` (
  `id` INTEGER NOT NULL,
  `num` INTEGER NOT NULL,
  `reward` TEXT NOT NULL
);
INSERT INTO `dailyRewardExtra` VALUES (1, 1, '1#100');
INSERT INTO `dailyRewardExtra` VALUES (2, 3, '3#5');

-- achievement: AchievementConfigData (Assets/GameScripts/Data/DataMgr.cs)
DROP TABLE IF EXISTS `achievement`;
CREATE TABLE `achievement` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `type` INTEGER NOT NULL,
  `para` TEXT NOT NULL,
  `num` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `reward` TEXT NOT NULL
);
INSERT INTO `achievement` VALUES (1, 'Common collector', 1001, '1', '1_2_3', 'Icon/Achievement/1', '3#5_3#10_3#20');
INSERT INTO `achievement` VALUES (2, 'Raptor fan', 1003, '2', '1_2', 'Icon/Achievement/2', '1#200_3#10');
INSERT INTO `achievement` VALUES (3, 'Grass lover', 1002, '1', '1_2_4', 'Icon/Achievement/3', '1#100_1#200_3#10');
-- ======================================================================
-- Exploration
-- ======================================================================

-- mapMode: MapModeData (Assets/UXF/Scripts/Configs/MapModeData.cs)
DROP TABLE IF EXISTS `mapMode`;
CREATE TABLE `mapMode` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `unlockDockLevel` INTEGER NOT NULL,
  `modeBG` TEXT NOT NULL,
  `modeTitleBG` TEXT NOT NULL
);
INSERT INTO `mapMode` VALUES (1, 'Adventure', 'Icon/Mode/1', 1, 'UI/Mode/bg_1', 'UI/Mode/title_1');
INSERT INTO `mapMode` VALUES (2, 'Survival', 'Icon/Mode/2', 2, 'UI/Mode/bg_2', 'UI/Mode/title_2');
INSERT INTO `mapMode` VALUES (3, 'Team', 'Icon/Mode/3', 3, 'UI/Mode/bg_3', 'UI/Mode/title_3');

-- mapWorld: MapWorldData (Assets/UXF/Scripts/Configs/MapWorldData.cs)
DROP TABLE IF EXISTS `mapWorld`;
CREATE TABLE `mapWorld` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `description` TEXT NOT NULL,
  `icon` TEXT NOT NULL,
  `numberOfLevels` INTEGER NOT NULL,
  `mapTitleBackground` TEXT NOT NULL,
  `backgroundIcon` TEXT NOT NULL,
  `buttonIcon` TEXT NOT NULL,
  `type` INTEGER NOT NULL
);
INSERT INTO `mapWorld` VALUES (1, 'Fern Valley', 'Green valleys full of bubbles.', 'Icon/World/fern', 2, 'UI/World/fern_title', 'UI/World/fern_bg', 'UI/World/fern_btn', 1);
INSERT INTO `mapWorld` VALUES (2, 'Ash Hills', 'Warm hills near the volcano.', 'Icon/World/ash', 1, 'UI/World/ash_title', 'UI/World/ash_bg', 'UI/World/ash_btn', 1);
INSERT INTO `mapWorld` VALUES (3, 'Tribe Wilds', 'Wilds a tribe team explores together.', 'Icon/World/fern', 1, 'UI/World/fern_title', 'UI/World/fern_bg', 'UI/World/fern_btn', 3);
INSERT INTO `mapWorld` VALUES (4, 'Raptor Run', 'Wilds that change every two weeks.', 'Icon/World/fern', 1, 'UI/World/fern_title', 'UI/World/fern_bg', 'UI/World/fern_btn', 2);

-- mapGroup2: MapGroupData (Assets/UXF/Scripts/Configs/MapGroup.cs) (+ firstEnter, named in DataMgr where clauses)
DROP TABLE IF EXISTS `mapGroup2`;
CREATE TABLE `mapGroup2` (
  `world` INTEGER NOT NULL,
  `worldIndex` INTEGER NOT NULL,
  `id` INTEGER NOT NULL,
  `unlockLevel` INTEGER NOT NULL,
  `unlockStar` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `difficultyLevel` INTEGER NOT NULL,
  `energyConsumption` INTEGER NOT NULL,
  `isTutorial` INTEGER NOT NULL,
  `mapFilterList` TEXT NOT NULL,
  `previewPic` TEXT NOT NULL,
  `dinoIcon` TEXT NOT NULL,
  `starScore` TEXT NOT NULL,
  `rewardStar` TEXT NOT NULL,
  `rewardXP` TEXT NOT NULL,
  `chestReward` TEXT NOT NULL,
  `tagWeight` TEXT NOT NULL,
  `tagPool` TEXT NOT NULL,
  `tagPermissionCount` INTEGER NOT NULL,
  `firstEnter` INTEGER NOT NULL
);
INSERT INTO `mapGroup2` VALUES (1, 1, 1001, 1, 0, 'Fern Meadow', 1, 2, 0, '1', 'Picture/Map/1001', 'Icon/Dino/1001_adult', '10_30_60', '1#50_1#100_3#5', '5#10', '1#30', '1', '4', 1, 0);
INSERT INTO `mapGroup2` VALUES (1, 2, 1002, 2, 0, 'Fern Creek', 1, 2, 0, '2', 'Picture/Map/1002', 'Icon/Dino/1001_adult', '10_30_60', '1#50_1#100_3#5', '5#10', '1#30', '1', '4', 1, 0);
INSERT INTO `mapGroup2` VALUES (2, 1, 2001, 3, 0, 'Ash Slope', 1, 2, 0, '3', 'Picture/Map/2001', 'Icon/Dino/1001_adult', '10_30_60', '1#50_1#100_3#5', '5#10', '1#30', '1', '4', 1, 0);
INSERT INTO `mapGroup2` VALUES (3, 1, 3001, 1, 0, 'Wild Trail', 1, 2, 0, '1', 'Picture/Map/1001', 'Icon/Dino/1001_adult', '10_30_60', '1#50_1#100_3#5', '5#10', '1#30', '1', '4', 1, 0);
INSERT INTO `mapGroup2` VALUES (4, 1, 4001, 1, 0, 'Raptor Trail', 1, 2, 0, '1', 'Picture/Map/1001', 'Icon/Dino/1001_adult', '10_30_60', '1#50_1#100_3#5', '5#10', '1#30', '1', '4', 1, 0);
INSERT INTO `mapGroup2` VALUES (1, 1, 1000, 1, 0, 'Fern Meadow', 1, 2, 1, '1', 'Picture/Map/1001', 'Icon/Dino/1001_adult', '10_30_60', '1#50_1#100_3#5', '5#10', '1#30', '1', '4', 1, 1);

-- mapList: MapData (Assets/UXF/Scripts/Configs/MapData.cs)
DROP TABLE IF EXISTS `mapList`;
CREATE TABLE `mapList` (
  `id` INTEGER NOT NULL,
  `scene` TEXT NOT NULL,
  `startTip` TEXT NOT NULL,
  `pauseTip` TEXT NOT NULL,
  `environmentType` INTEGER NOT NULL,
  `bubbleScanerPara` TEXT NOT NULL,
  `bubbleScanerRequireNum` TEXT NOT NULL,
  `bubblePattern1` TEXT NOT NULL,
  `bubblePattern2` TEXT NOT NULL,
  `tag` INTEGER NOT NULL,
  `intensityInit` INTEGER NOT NULL,
  `intensityMaxDuration` TEXT NOT NULL,
  `intensityIncreaseSpeed` TEXT NOT NULL,
  `intensityGoalDirection` TEXT NOT NULL,
  `intensityGoalValue` TEXT NOT NULL,
  `candidateBubbleNum` INTEGER NOT NULL,
  `bubbleNum` INTEGER NOT NULL,
  `timeSpawnGoiType` TEXT NOT NULL,
  `timeSpawnIntervalSection` TEXT NOT NULL,
  `timeSpawnCount` TEXT NOT NULL,
  `goiType` TEXT NOT NULL,
  `goiMaxNum` TEXT NOT NULL,
  `goiMaxSpawner` TEXT NOT NULL,
  `mapGroupFilter` INTEGER NOT NULL,
  `portalReward` INTEGER NOT NULL,
  `environmentValue` TEXT NOT NULL
);
INSERT INTO `mapList` VALUES (1, 'Map_Fern_01', 'Collect the bubbles and find the exit!', 'Take a breath.', 1, '3#3', '4', 'Explore/Bubble/pattern_a', 'Explore/Bubble/pattern_b', 1, 0, '30_30', '1_2', '1_1', '50_100', 30, 20, '2', '5&10_3&6', '2_3', '6', '2_3', '1_2', 1, 1, '0_0_0');
INSERT INTO `mapList` VALUES (2, 'Map_Fern_02', 'Collect the bubbles and find the exit!', 'Take a breath.', 1, '3#3', '4', 'Explore/Bubble/pattern_a', 'Explore/Bubble/pattern_b', 1, 0, '30_30', '1_2', '1_1', '50_100', 30, 20, '2', '5&10_3&6', '2_3', '6', '2_3', '1_2', 2, 1, '0_0_0');
INSERT INTO `mapList` VALUES (3, 'Map_Ash_01', 'Collect the bubbles and find the exit!', 'Take a breath.', 1, '3#3', '4', 'Explore/Bubble/pattern_a', 'Explore/Bubble/pattern_b', 1, 0, '30_30', '1_2', '1_1', '50_100', 30, 20, '2', '5&10_3&6', '2_3', '6', '2_3', '1_2', 3, 1, '0_0_0');

-- mapLevel: MapLevelData (Assets/UXF/Scripts/Configs/MapLevel.cs)
DROP TABLE IF EXISTS `mapLevel`;
CREATE TABLE `mapLevel` (
  `difficultyLevel` INTEGER NOT NULL,
  `reviveCostItemID` INTEGER NOT NULL,
  `reviveCostNumFirst` INTEGER NOT NULL,
  `reviveCostNumAdd` INTEGER NOT NULL,
  `reviveTimesMax` INTEGER NOT NULL,
  `staminaConsumption` REAL NOT NULL,
  `staminaConsumptionAdd` INTEGER NOT NULL,
  `bubblePatternWeight` TEXT NOT NULL,
  `foliageDamage` INTEGER NOT NULL,
  `destructibleLootID` INTEGER NOT NULL,
  `dashDizzyLootID` INTEGER NOT NULL
);
INSERT INTO `mapLevel` VALUES (1, 3, 5, 5, 2, 1.0, 0, '50_50', 1, 900, 901);

-- mapEnvironment: MapEnvironmentData (Assets/UXF/Scripts/Configs/MapEnvironment.cs)
DROP TABLE IF EXISTS `mapEnvironment`;
CREATE TABLE `mapEnvironment` (
  `id` INTEGER NOT NULL,
  `footPrintLeft` TEXT NOT NULL,
  `footPrintRight` TEXT NOT NULL,
  `smoke` TEXT NOT NULL
);
INSERT INTO `mapEnvironment` VALUES (1, 'Explore/Fx/foot_l', 'Explore/Fx/foot_r', 'Explore/Fx/smoke_grass');

-- mapSpawner: MapSpawnerData (Assets/UXF/Scripts/Configs/MapSpawner.cs)
DROP TABLE IF EXISTS `mapSpawner`;
CREATE TABLE `mapSpawner` (
  `id` INTEGER NOT NULL,
  `goiType` INTEGER NOT NULL,
  `goiWeight` INTEGER NOT NULL,
  `initNumber` INTEGER NOT NULL,
  `maxNumber` INTEGER NOT NULL,
  `radius` REAL NOT NULL,
  `interval` REAL NOT NULL,
  `lootID` INTEGER NOT NULL
);
INSERT INTO `mapSpawner` VALUES (1, 2, 10, 2, 4, 3.0, 5.0, 900);
INSERT INTO `mapSpawner` VALUES (2, 6, 10, 1, 2, 4.0, 8.0, 904);
INSERT INTO `mapSpawner` VALUES (3, 3, 5, 1, 1, 2.0, 15.0, 905);
INSERT INTO `mapSpawner` VALUES (4, 4, 5, 1, 1, 2.0, 30.0, 906);
INSERT INTO `mapSpawner` VALUES (5, 101, 0, 1, 1, 1.0, 30.0, 909);
INSERT INTO `mapSpawner` VALUES (6, 100, 0, 1, 1, 2.0, 30.0, 908);
INSERT INTO `mapSpawner` VALUES (7, 100, 0, 1, 1, 2.0, 30.0, 907);

-- mapSpawnerProb: MapSpawnerProbData (Assets/UXF/Scripts/Configs/MapSpawnerProb.cs)
DROP TABLE IF EXISTS `mapSpawnerProb`;
CREATE TABLE `mapSpawnerProb` (
  `id` INTEGER NOT NULL,
  `weight` REAL NOT NULL
);
INSERT INTO `mapSpawnerProb` VALUES (1, 1.0);
INSERT INTO `mapSpawnerProb` VALUES (2, 0.5);

-- mapSpawnable: MapSpawnableData (Assets/UXF/Scripts/Configs/MapSpawnable.cs)
DROP TABLE IF EXISTS `mapSpawnable`;
CREATE TABLE `mapSpawnable` (
  `itemID` INTEGER NOT NULL,
  `spawnableType` INTEGER NOT NULL,
  `goiType` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `path` TEXT NOT NULL,
  `para` INTEGER NOT NULL
);
INSERT INTO `mapSpawnable` VALUES (1, 2, 2, 'Bubble', 'Explore/Spawnable/Bubble/GPO_Bubble', 1);
INSERT INTO `mapSpawnable` VALUES (2, 2, 2, 'Coin', 'Explore/Spawnable/Coin/GPO_Coin', 2);
INSERT INTO `mapSpawnable` VALUES (3, 3, 3, 'Speed Leaf', 'Explore/Spawnable/SpeedLeaf/GPO_PowerUp', 1);
INSERT INTO `mapSpawnable` VALUES (4, 4, 6, 'Little Raptor', 'Explore/Enemy/Raptor/SpawnableAnimal', 1);
INSERT INTO `mapSpawnable` VALUES (5, 5, 4, 'Buried Chest', 'Explore/Spawnable/Chest/Treasure', 903);
INSERT INTO `mapSpawnable` VALUES (6, 2, 2, 'Berries', 'Explore/Spawnable/Berries/GPO_Stone', 3);
INSERT INTO `mapSpawnable` VALUES (7, 4, 6, 'Spitting Raptor', 'Explore/Enemy/Spitter/SpawnableAnimal', 2);
INSERT INTO `mapSpawnable` VALUES (8, 4, 6, 'Dodo', 'Explore/Enemy/Dodo/SpawnableAnimal', 3);
INSERT INTO `mapSpawnable` VALUES (9, 0, 5, 'Mud Puddle', 'Explore/Spawnable/Puddle/Trap', 0);

-- mapLoot: MapLootData (Assets/UXF/Scripts/Configs/MapLoot.cs) (+ tag, levelMin, levelMax, named in DataMgr where clauses)
DROP TABLE IF EXISTS `mapLoot`;
CREATE TABLE `mapLoot` (
  `lootID` INTEGER NOT NULL,
  `itemID` INTEGER NOT NULL,
  `num` INTEGER NOT NULL,
  `weight` INTEGER NOT NULL,
  `lootTypeID` INTEGER NOT NULL,
  `tag` INTEGER NOT NULL,
  `levelMin` INTEGER NOT NULL,
  `levelMax` INTEGER NOT NULL
);
INSERT INTO `mapLoot` VALUES (900, 1, 1, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (900, 2, 1, 5, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (901, 1, 2, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (902, 6, 1, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (902, 2, 1, 5, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (903, 2, 3, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (903, 6, 2, 5, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (904, 4, 1, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (905, 3, 1, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (906, 5, 1, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (907, 7, 1, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (908, 8, 1, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (909, 9, 1, 10, 2, 1, 1, 10);
INSERT INTO `mapLoot` VALUES (910, 4, 1, 10, 2, 1, 1, 10);

-- mapReward: MapRewardData (Assets/Scripts/Data/Config/Script/Data/_Game/MapReward.cs)
DROP TABLE IF EXISTS `mapReward`;
CREATE TABLE `mapReward` (
  `id` INTEGER NOT NULL,
  `rewardType` INTEGER NOT NULL,
  `rewardID` INTEGER NOT NULL,
  `rewardNum` INTEGER NOT NULL,
  `scorePerUnit` INTEGER NOT NULL,
  `intensityIncrease` INTEGER NOT NULL
);
INSERT INTO `mapReward` VALUES (1, 2, 2, 1, 1, 1);
INSERT INTO `mapReward` VALUES (2, 1, 1, 2, 2, 1);
INSERT INTO `mapReward` VALUES (3, 5, 2102, 1, 3, 2);
INSERT INTO `mapReward` VALUES (4, 4, 0, 10, 0, 0);
INSERT INTO `mapReward` VALUES (5, 6, 3301, 1, 5, 2);

-- mapEnemy: MapEnemyData (Assets/Scripts/Data/Config/Script/Data/_Game/MapEnemy.cs)
DROP TABLE IF EXISTS `mapEnemy`;
CREATE TABLE `mapEnemy` (
  `id` INTEGER NOT NULL,
  `species` INTEGER NOT NULL,
  `atk` INTEGER NOT NULL,
  `attackType` INTEGER NOT NULL,
  `disturbing` INTEGER NOT NULL,
  `spd` REAL NOT NULL,
  `strength` INTEGER NOT NULL,
  `chaseMul` REAL NOT NULL,
  `idleMin` REAL NOT NULL,
  `idleMax` REAL NOT NULL,
  `wanderRange` REAL NOT NULL,
  `detectRange` REAL NOT NULL,
  `lostRange` REAL NOT NULL,
  `alertRange` REAL NOT NULL,
  `alertAngle` REAL NOT NULL,
  `alertTime` REAL NOT NULL,
  `loseAlertDistance` REAL NOT NULL,
  `attackIdleTime` REAL NOT NULL,
  `navEvadeAngle` REAL NOT NULL,
  `forceInfluence` REAL NOT NULL,
  `spdInfluence` REAL NOT NULL,
  `slipInfluence` REAL NOT NULL,
  `alertType` INTEGER NOT NULL,
  `wanderMin` REAL NOT NULL,
  `wanderMax` REAL NOT NULL,
  `afterAlertType` INTEGER NOT NULL,
  `detectedType` INTEGER NOT NULL,
  `attackedPossible` INTEGER NOT NULL,
  `chaseMaxDistance` REAL NOT NULL,
  `returnMul` REAL NOT NULL,
  `sneakPossible` INTEGER NOT NULL,
  `attackTime` REAL NOT NULL,
  `skill` INTEGER NOT NULL,
  `passiveAttack` INTEGER NOT NULL,
  `passiveAttackIdleTime` REAL NOT NULL,
  `lootID` INTEGER NOT NULL,
  `intensityFlee` INTEGER NOT NULL,
  `intensityChase` INTEGER NOT NULL,
  `intensityAttack` INTEGER NOT NULL,
  `intensityDamage` INTEGER NOT NULL,
  `intensityDie` INTEGER NOT NULL,
  `fleeMaxDistance` REAL NOT NULL,
  `sleepProb` REAL NOT NULL,
  `sleepTimeMin` REAL NOT NULL,
  `sleepTimeMax` REAL NOT NULL,
  `sleepRangeMul` REAL NOT NULL,
  `evadeRationalProb` REAL NOT NULL,
  `evadeMulMin` REAL NOT NULL,
  `evadeMulMax` REAL NOT NULL,
  `trapPossible` INTEGER NOT NULL,
  `despawnType` INTEGER NOT NULL,
  `despawnPrepareDistance` REAL NOT NULL,
  `foliageInteract` TEXT NOT NULL,
  `hp` INTEGER NOT NULL,
  `stunResist` REAL NOT NULL,
  `dodgeFlawTime` REAL NOT NULL,
  `dashDizzyLootID` INTEGER NOT NULL,
  `qteTotalLength` REAL NOT NULL,
  `qteInitPos` REAL NOT NULL,
  `qteInitSpeed` REAL NOT NULL,
  `qteSpeedAdd` REAL NOT NULL,
  `qteDivisionPoints` TEXT NOT NULL,
  `rangedAttackSpeed` REAL NOT NULL,
  `rangedAttackPeak` REAL NOT NULL,
  `disturbMinDistance` REAL NOT NULL
);
INSERT INTO `mapEnemy` VALUES (1, 1, 5, 1, 1, 4.0, 10, 1.2, 1.0, 3.0, 5.0, 6.0, 10.0, 8.0, 90.0, 1.0, 12.0, 1.0, 45.0, 1.0, 1.0, 1.0, 1, 2.0, 5.0, 1, 1, 1, 15.0, 1.0, 0, 0.5, 0, 0, 1.0, 902, 1, 2, 3, 2, 5, 10.0, 0.1, 3.0, 6.0, 0.5, 0.5, 1.0, 2.0, 50, 1, 30.0, '1_1_1', 30, 0.0, 1.0, 901, 10.0, 5.0, 0.05, 0.01, '3_7', 10.0, 2.0, 3.0);
INSERT INTO `mapEnemy` VALUES (2, 1, 5, 2, 0, 4.0, 10, 1.2, 1.0, 3.0, 5.0, 6.0, 10.0, 8.0, 180.0, 1.0, 12.0, 1.0, 45.0, 1.0, 1.0, 1.0, 1, 2.0, 5.0, 1, 1, 1, 15.0, 1.0, 0, 0.5, 0, 0, 1.0, 902, 1, 2, 3, 2, 5, 10.0, 0.0, 3.0, 6.0, 0.5, 0.5, 1.0, 2.0, 50, 1, 30.0, '1_1_1', 30, 0.0, 1.0, 901, 10.0, 0.5, 0.05, 0.01, '0.3_0.7', 10.0, 2.0, 3.0);
INSERT INTO `mapEnemy` VALUES (3, 1, 0, 1, 0, 2.0, 10, 1.2, 1.0, 3.0, 5.0, 6.0, 10.0, 8.0, 90.0, 1.0, 12.0, 1.0, 45.0, 1.0, 1.0, 1.0, 3, 2.0, 5.0, 1, 1, 1, 15.0, 1.0, 1, 0.5, 0, 0, 1.0, 902, 1, 2, 3, 2, 5, 10.0, 0.0, 3.0, 6.0, 0.5, 0.5, 1.0, 2.0, 1, 1, 30.0, '1_1_1', 20, 0.0, 1.0, 901, 10.0, 0.5, 0.05, 0.01, '0.3_0.7', 10.0, 2.0, 3.0);

-- mapEnemyGroup: MapEnemyGroupData (Assets/UXF/Scripts/Configs/MapEnemyGroup.cs)
DROP TABLE IF EXISTS `mapEnemyGroup`;
CREATE TABLE `mapEnemyGroup` (
  `id` INTEGER NOT NULL,
  `icon` TEXT NOT NULL,
  `qtePrefab` TEXT NOT NULL,
  `scorePerUnit` INTEGER NOT NULL,
  `rangedAttackPrefab` TEXT NOT NULL
);
INSERT INTO `mapEnemyGroup` VALUES (1, 'Icon/Enemy/raptor', 'Explore/Qte/qte_raptor', 5, 'Explore/Fx/spit');

-- mapEnemySkill: MapEnemySkillData (Assets/UXF/Scripts/Configs/MapEnemySkill.cs)
DROP TABLE IF EXISTS `mapEnemySkill`;
CREATE TABLE `mapEnemySkill` (
  `id` INTEGER NOT NULL,
  `typePara` TEXT NOT NULL,
  `cdMin` REAL NOT NULL,
  `cdMax` REAL NOT NULL,
  `distanceMin` REAL NOT NULL,
  `distanceMax` REAL NOT NULL,
  `areaPara` TEXT NOT NULL,
  `areaDuration` REAL NOT NULL,
  `skillDuration` REAL NOT NULL,
  `skillIdleTime` REAL NOT NULL
);
INSERT INTO `mapEnemySkill` VALUES (1, '1_2', 5.0, 8.0, 2.0, 6.0, '1_1', 2.0, 1.0, 1.0);

-- mapPowerUp: MapPowerUpData (Assets/UXF/Scripts/Configs/MapPowerUp.cs)
DROP TABLE IF EXISTS `mapPowerUp`;
CREATE TABLE `mapPowerUp` (
  `id` INTEGER NOT NULL,
  `duration` REAL NOT NULL,
  `buffDuration` TEXT NOT NULL,
  `buffFixedTime` TEXT NOT NULL,
  `buffID` TEXT NOT NULL,
  `reachExitExit` INTEGER NOT NULL,
  `attackExit` INTEGER NOT NULL,
  `enterEffect` TEXT NOT NULL,
  `exitEffect` TEXT NOT NULL,
  `icon` TEXT NOT NULL
);
INSERT INTO `mapPowerUp` VALUES (1, 8.0, '8', '0', '1', 1, 0, 'Explore/Fx/powerup_in', 'Explore/Fx/powerup_out', 'Icon/PowerUp/speed');
INSERT INTO `mapPowerUp` VALUES (2, 5.0, '5', '0', '2', 1, 1, 'Explore/Fx/powerup_in', 'Explore/Fx/powerup_out', 'Icon/PowerUp/boost');

-- mapBuff: MapBuffData (Assets/UXF/Scripts/Configs/MapBuff.cs)
DROP TABLE IF EXISTS `mapBuff`;
CREATE TABLE `mapBuff` (
  `id` INTEGER NOT NULL,
  `attribute` INTEGER NOT NULL,
  `changeType` INTEGER NOT NULL,
  `para` REAL NOT NULL,
  `model` TEXT NOT NULL
);
INSERT INTO `mapBuff` VALUES (1, 1, 3, 1.5, '');
INSERT INTO `mapBuff` VALUES (2, 2, 1, 1.0, '');
INSERT INTO `mapBuff` VALUES (3, 101, 2, 20.0, '');
-- ======================================================================
-- Unused by the game
-- ======================================================================

-- sample: Sample (Scripts/Configs/Sample.cs)
DROP TABLE IF EXISTS `sample`;
CREATE TABLE `sample` (
  `id` INTEGER NOT NULL,
  `name` TEXT NOT NULL,
  `desc` TEXT NOT NULL,
  `items` TEXT NOT NULL,
  `friends` TEXT NOT NULL
);
INSERT INTO `sample` VALUES (1, 'Sample', 'Unused sample table.', '1_2', '1#2');
