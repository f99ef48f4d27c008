-- The save a new player starts from (user.db before its first launch): the user tables Database.Upgrade
-- does not create, one user_data row not yet inited, the starting structures, the player's own character
-- ("You"), the open tile groups and the drop chance zones the model only updates. The map (user_tile) and the
-- locked structures on it (locked_user_structure) are read from the content.
CREATE TABLE "user_data" ("user_id" integer primary key autoincrement, "user_coin" integer, "user_gem" integer, "user_xp" integer, "user_level" integer, "user_energy" integer, "storage_count" integer, "inited" integer, "launch_time" bigint, "sign_out_time" bigint, "launch_version" varchar, "game_time" float, "guest_last_spawn_game_time" float, "boat_last_spawn_game_time" float, "boat_begin_play_time" float, "boat_not_coming" integer, "coin_action_sequence" integer, "gem_action_sequence" integer, "coin_purchase_sequence" integer, "gem_purchase_sequence" integer, "guest_drop_sequence_count" integer, "resource_drop_sequence_count" integer, "obstacle_drop_sequence_count" integer, "guest_interaction_countdown" integer, "has_asked_for_review" integer, "last_daily_bonus_taken_day" integer, "last_daily_bonus_taken_time" bigint, "market_desire_countdown" integer, "market_hot_item_id" integer, "market_hot_item_last_update_time" float, "slot_self_boat_distance" float, "slot_enemy_boat_distance" float);
CREATE TABLE "user_structure" ("user_structure_id" integer primary key autoincrement, "structure_id" integer, "map_id" integer, "rating" integer, "position_x" float, "position_z" float, "rotation" integer, "is_constructing" integer, "process_type" varchar, "process_progress" float, "process_start_game_time" float, "process_end_game_time" float, "current_collect_coin" float, "current_collect_xp" float, "last_update_collect_game_time" float, "can_search" integer, "remain_time_to_search" integer, "last_search_game_time" float, "is_invisible" integer, "is_obstacle_removed" integer, "imo_trigger_id" integer, "staff_user_character_id" integer);
CREATE TABLE "user_resource_drop_chance_zone" ("user_resource_drop_chance_zone_id" integer primary key autoincrement, "structure_id" integer, "zone_type" varchar, "count" integer);
CREATE TABLE "user_obstacle_drop_chance_zone" ("user_obstacle_drop_chance_zone_id" integer primary key autoincrement, "zone_type" varchar, "count" integer);
CREATE TABLE "user_tile_group" ("tile_group_id" integer primary key);
CREATE TABLE "user_quest_move_requirement" ("user_quest_move_requirement_id" integer primary key autoincrement, "quest_move_requirement_id" integer, "complete" integer);
CREATE TABLE "user_quest_imo_requirement" ("user_quest_imo_requirement_id" integer primary key autoincrement, "quest_imo_requirement_id" integer, "complete" integer);
CREATE TABLE "user_unlocked_unique_guest_record" ("user_unlocked_unique_guest_record_id" integer primary key autoincrement, "character_id" integer, "guest_book_revealed" integer, "desire_house_served" integer, "desire_facility_served" integer, "desire_item_served" integer);
CREATE TABLE "user_iap_record" ("user_iap_record_id" integer primary key autoincrement, "type" varchar, "amount" integer, "purchase_cost" float, "purchase_time" bigint);
CREATE TABLE "user_new_structure_record" ("user_new_structure_record_id" integer primary key autoincrement, "structure_id" integer);
CREATE TABLE "user_item" ("item_id" integer primary key, "quantity" integer);
CREATE TABLE "user_character" ("user_character_id" integer primary key autoincrement, "character_id" integer, "action_type" varchar, "position_x" float, "position_z" float, "rotation" float, "hidden_by_imo" integer);
INSERT INTO "user_data" ("user_id","user_coin","user_gem","user_xp","user_level","storage_count","inited","launch_version","game_time") VALUES (1,0,0,0,1,0,0,'',0);
INSERT INTO "user_structure" ("structure_id","map_id","rating","position_x","position_z","rotation","is_constructing","process_type","process_progress","can_search","is_invisible") VALUES
(13,1,1,20.0,20.0,0,0,'none',1,0,0),(52,1,1,21.0,27.0,0,0,'none',1,0,0),(3,1,1,26.0,26.0,0,0,'none',1,0,0),(8,1,1,28.0,21.0,0,0,'none',1,0,0);
INSERT INTO "user_tile_group" VALUES (12),(13);
INSERT INTO "user_resource_drop_chance_zone" ("structure_id","zone_type","count") VALUES (3,'start',0),(4,'start',0);
INSERT INTO "user_obstacle_drop_chance_zone" ("zone_type","count") VALUES ('start',0);
INSERT INTO "user_character" ("character_id","action_type","position_x","position_z","rotation","hidden_by_imo") VALUES (9,'idle',22.0,23.0,0,0);
